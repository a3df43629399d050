using System;
using Prinelix.Crafting;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI.Crafting
{
    /// <summary>
    /// A subcategory button that forwards selection and pointer events as its own typed events,
    /// passing itself as the sender.
    /// </summary>
    public class TMPCraftingSubcategoryButtonViewAdapter:TMPLabelButtonViewAdapter, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        #region Events
        /// <summary>
        /// Triggered when the mouse enters this object.
        /// </summary>
        public event Action<TMPCraftingSubcategoryButtonViewAdapter, PointerEventData> MouseEnter;

        /// <summary>
        /// Triggers the <see cref="MouseEnter"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventData">The event data.</param>
        protected virtual void OnMouseEnter(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
        {
            MouseEnter?.Invoke(sender, eventData);
        }


        /// <summary>
        /// Triggered when the mouse leaves this object.
        /// </summary>
        public event Action<TMPCraftingSubcategoryButtonViewAdapter, PointerEventData> MouseLeave;

        /// <summary>
        /// Triggers the <see cref="MouseLeave"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventData">The event data.</param>
        protected virtual void OnMouseLeave(TMPCraftingSubcategoryButtonViewAdapter sender, PointerEventData eventData)
        {
            MouseLeave?.Invoke(sender, eventData);
        }

        
        /// <summary>
        /// Triggered when the object is selected.
        /// </summary>
        public event Action<TMPCraftingSubcategoryButtonViewAdapter> Selected;

        /// <summary>
        /// Triggers the <see cref="Selected"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual void OnSelected(TMPCraftingSubcategoryButtonViewAdapter sender)
        {
            // The sender argument is ignored; listeners always receive this instance.
            Selected?.Invoke(this);
        }


        /// <summary>
        /// Triggered when the object is deselected.
        /// </summary>
        public event Action<TMPCraftingSubcategoryButtonViewAdapter> Deselected;
        
        /// <summary>
        /// Triggers the <see cref="Deselected"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected virtual void OnDeselected(TMPCraftingSubcategoryButtonViewAdapter sender)
        {
            Deselected?.Invoke(this);
        }
        #endregion


        /// <summary>
        /// Image that is displayed on this button.
        /// </summary>
        public UImageViewAdapter Image;


        /// <summary>
        /// <see cref="Subcategory"/>
        /// </summary>
        private CraftingSubcategory _subcategory;

        /// <summary>
        /// The subcategory that this button represents.
        /// </summary>
        public CraftingSubcategory Subcategory => _subcategory;


        /// <summary>
        /// The sprite displayed on <see cref="Image"/>.
        /// </summary>
        private Sprite _imageSpriteResource;
        

        /// <summary>
        /// Initializes this view adapter with the necessary information.
        /// </summary>
        /// <param name="subcategory">The subcategory which this adapter represents.</param>
        public void Initialize(CraftingSubcategory subcategory)
        {
            _subcategory = subcategory;

            // The sprite is looked up by the subcategory's name and kept so it can be handed back
            // on destroy; the same name also becomes the label.
            _imageSpriteResource = SpriteDictionary.GetSprite(_subcategory.Name);
            Image.Sprite = _imageSpriteResource;

            Text = _subcategory.Name;
        }


        /// <summary>
        /// Cleans up this object.
        /// </summary>
        protected override void OnDestroy()
        {
            // Returns the sprite taken in Initialize, then drops all listeners so subscribers do
            // not keep this destroyed button reachable.
            SpriteDictionary.ReturnSprite(_imageSpriteResource);

            MouseEnter = null;
            MouseLeave = null;
            Selected = null;
            Deselected = null;
            
            // Base cleanup runs last, after this class has released its own resources.
            base.OnDestroy();
        }


        /// <summary>
        /// Simulates a press of this button.
        /// </summary>
        public override void PerformClick()
        {
            // A simulated click reports the subcategory, not the button, to click listeners.
            OnClick(Subcategory);
        }


        /// <summary>
        /// Explicit interface implementations keep these entry points off the public surface; the
        /// event system still calls them.
        /// </summary>
        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            OnSelected(this);
        }


        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            OnDeselected(this);
        }


        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter(this, eventData);
        }


        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            OnMouseLeave(this, eventData);
        }
    }
}
