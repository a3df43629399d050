/*
 * Declares what a crafting combination button view exposes: name label, icon, locked icon, canvas
 * group, button, and a material prefab with its container. A Unity implementation returns
 * inspector-assigned fields through those interface types. Code that holds only the base type can
 * drive the button without knowing its concrete components.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI.Crafting
{
    public abstract class CombinationButtonViewAdapterBase : ViewAdapterBase
    {
        public abstract ILabelViewAdapter NameLabel { get; }
        public abstract IImageViewAdapter Icon { get; }
        public abstract IImageViewAdapter LockedIcon { get; }
        public abstract ICanvasGroupViewAdapter CanvasGroup { get; }
        public abstract IButtonViewAdapter Button { get; }

        /// <summary>
        /// Hands out the material prefab and container rather than created entries; no method here
        /// instantiates them.
        /// </summary>
        public abstract CombinationMaterialPresenter MaterialPrefab { get; }
        public abstract GameObject MaterialsContainer { get; }
    }
    
    /// <summary>
    /// Each property returns its serialized field unchanged, so an unassigned slot yields null.
    /// </summary>
    public class UCombinationButtonViewAdapter : CombinationButtonViewAdapterBase
    {
        #region Serialized Fields
        [SerializeField] private TMPLabelViewAdapter _nameLabel;
        [SerializeField] private UImageViewAdapter _icon;
        [SerializeField] private UImageViewAdapter _lockedIcon;
        [SerializeField] private UCanvasGroupViewAdapter _canvasGroup;
        [SerializeField] private UButtonViewAdapter _button;
        
        [SerializeField] private CombinationMaterialPresenter _materialPrefab;
        [SerializeField] private GameObject _materialsContainer;
        #endregion

        #region Properties
        public override ILabelViewAdapter NameLabel => _nameLabel;
        public override IImageViewAdapter Icon => _icon;
        public override IImageViewAdapter LockedIcon => _lockedIcon;
        public override ICanvasGroupViewAdapter CanvasGroup => _canvasGroup;
        public override IButtonViewAdapter Button => _button;
        
        
        public override CombinationMaterialPresenter MaterialPrefab => _materialPrefab;
        public override GameObject MaterialsContainer => _materialsContainer;
        #endregion
    }
}
