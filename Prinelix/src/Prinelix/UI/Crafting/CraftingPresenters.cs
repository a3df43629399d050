using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
    // A one-line tooltip shown at the pointer or beside a selected element.
    public class CraftingMaterialTooltipPresenter : ControllerBase
    {
        [SerializeField] private ViewAdapterBase _view;
        [SerializeField] private TMPLabelViewAdapter _label;

        public override void SetView(ViewAdapterBase view)
        {
            _view = view;
        }

        public void Show(string text, PointerEventData eventData)
        {
            Show(text, Input.mousePosition);
        }

        public void Show(string text, Vector3 position)
        {
            if (_view == null)
                return;
            _label.Text = text;
            _view.transform.position = position;
            _view.Show();
        }

        public void Hide()
        {
            if (_view != null)
                _view.Hide();
        }
    }

    // The crafting key: the quick crafter takes it only while another menu holds the input, otherwise
    // it falls through to the crafter menu, which opens or closes on it.
    public class QuickCrafterMenuPresenter : MonoBehaviour, INeedPlayerComponent
    {
        // The crafting-menu action of the gameplay map (the open menu closes on its own map's action).
        [SerializeField] private int _crafterAction = (int)RewiredManager.Actions.Crafting;

        private IPlayer _player;

        public IPlayer Player => _player;

        public event EmptyEventHandler CrafterKeyFellThrough;

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void Update()
        {
            if (_player == null || !_player.Input.GetButtonDown(_crafterAction) || ControllerFocus.Instance.Blocked)
                return;
            CrafterKeyFellThrough?.Invoke();
        }
    }
}
