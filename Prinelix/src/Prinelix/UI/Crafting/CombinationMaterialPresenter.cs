/*
 * Shows one required material of a crafting combination as a quantity label and an icon. It also
 * builds tooltip text that joins the material's described name with an available/required count.
 * Pointer enter, exit and click from the event system are re-raised as events carrying this
 * presenter, and the owning combination button uses them for its tooltip and click handling.
 */
using Prinelix.Utilities.Reflection;
using Prinelix.Utilities.UGUI;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
    public class CombinationMaterialPresenter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField]
        private CombinationMaterialViewAdapterBase _view;
        private AttributeType _mType;
        private InteractiveType _iType;
        private int _available;
        private int _required;
        private string _name;

        public string Name { get { return _name; } }
        public event Action<CombinationMaterialPresenter> Click;
        protected virtual void OnClick(CombinationMaterialPresenter sender)
        {
            if (Click != null)
                Click(sender);
        }

        public event Action<CombinationMaterialPresenter, PointerEventData> MouseEnter;
        protected virtual void OnMouseEnter(CombinationMaterialPresenter sender, PointerEventData eventData)
        {
            if (MouseEnter != null)
                MouseEnter(sender, eventData);
        }

        public event Action<CombinationMaterialPresenter, PointerEventData> MouseLeave;
        protected virtual void OnMouseLeave(CombinationMaterialPresenter sender, PointerEventData eventData)
        {
            if (MouseLeave != null)
                MouseLeave(sender, eventData);
        }

        public void Initialize(AttributeType mType, InteractiveType iType, int available, int required)
        {
            _mType = mType;
            _iType = iType;
            _available = available;
            _required = required;

            // The label shows only the required amount, e.g. required 3 gives "3x".
            _view.QuantityLabel.Text = required + "x";
            _view.Icon.Sprite = Icons.GetSmallIcon(_mType, _iType);
            // A row is interactable only when the provider holds at least the required amount.
            _view.Selectable.Interactable = _available >= _required;

            // The two enum descriptions are joined, trimmed, lower-cased and title-cased. The
            // count, such as "1/3", is then wrapped in one of two colours, chosen by whether
            // available falls short of required.
            _name = string.Format("{0} {1}", CultureInfo.CurrentCulture.TextInfo.ToTitleCase(string.Format("{0} {1}", mType.GetDescriptionAttribute(), iType.GetDescriptionAttribute()).Trim().ToLower()), UGUITools.FormatColor(string.Format("{0}/{1}", available, required), available < required ? "953019" : "2f6400"));
        }

        private void OnDestroy()
        {
            // Dropping all subscribers means no handler is called on a destroyed row.
            Click = null;
            MouseEnter = null;
            MouseLeave = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter(this, eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnMouseLeave(this, eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick(this);
        }
    }
}
