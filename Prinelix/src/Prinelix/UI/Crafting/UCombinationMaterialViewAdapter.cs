/*
 * Declares the view parts of one combination material entry (quantity label, icon and selectable),
 * with a Unity implementation exposing inspector-assigned fields through those interfaces.
 */
using UnityEngine;

namespace Prinelix.UI.Crafting
{
    public abstract class CombinationMaterialViewAdapterBase : ViewAdapterBase
    {
        public abstract ILabelViewAdapter QuantityLabel { get; }
        public abstract IImageViewAdapter Icon { get; }
        public abstract ISelectableViewAdapter Selectable { get; }
    }

    /// <summary>
    /// Only returns its fields, so an empty inspector slot shows up as a null property value.
    /// </summary>
    public class UCombinationMaterialViewAdapter : CombinationMaterialViewAdapterBase
    {
        #region Serailized Fields
        [SerializeField] private TMPLabelViewAdapter _quantityLabel;
        [SerializeField] private UImageViewAdapter _icon;
        [SerializeField] private USelectableViewAdapter _selectable;
        #endregion

        #region Properties
        public override ILabelViewAdapter QuantityLabel => _quantityLabel;
        public override IImageViewAdapter Icon => _icon;
        public override ISelectableViewAdapter Selectable => _selectable;
        #endregion
    }
}
