/*
 * A crafted door piece that answers every use, with or without a held item, by running the IDoor
 * Open logic on itself. Open reads and writes the door's state through the FirstOpen, IsOpened and
 * IsOpening auto-properties, and the interaction hint is derived from IsOpened. For container-type
 * pieces a separate wall collider is switched on around placement and before destruction.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_DOOR : Constructing, IInteractable, IBase, IDoor, IHaveAttribute
    {
        [Header("INTERACTING")]
        [SerializeField]
        private bool _canInteract;
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        [SerializeField]
        private string _actionDescription;
        [SerializeField]
        private Door[] _doors;
        [SerializeField]
        private AudioClip _openSound;
        [SerializeField]
        private AudioClip _closeSound;
        /// <summary>
        /// Touched only when the crafting type's attribute is Container; other doors never change
        /// its enabled state.
        /// </summary>
        [SerializeField]
        private Collider _wallCollider;

        #region IInteractable Properties
        public bool CanInteract
        {
            get { return _canInteract; }
            set { _canInteract = value; }
        }
        #endregion

        #region IInteractable
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            // The held object is ignored; the hint depends only on IsOpened, so it shows CLOSE
            // while open and OPEN otherwise.
            return IsOpened ? "CLOSE" : "OPEN";
        }
        #endregion

        #region IHaveAttribute
        IconType IHaveAttribute.Type => _type;

        /// <summary>
        /// Health as a fraction of maximum for the attribute display.
        /// </summary>
        float IHaveAttribute.GetValue()
        {
            return HealthPoints / MaximumHealthPoints;
        }
        #endregion

        #region IDoor
        public string ActionDescription { get { return _actionDescription; } }
        public Door[] Doors { get { return _doors; } }
        public AudioClip OpenSound { get { return _openSound; } }
        public AudioClip CloseSound { get { return _closeSound; } }
        /// <summary>
        /// FirstOpen, IsOpened and IsOpening are plain state bits driven by the IDoor Open logic.
        /// </summary>
        public bool FirstOpen
        {
            get;
            set;
        }
        public bool IsOpened
        {
            get;
            set;
        }
        public bool IsOpening
        {
            get;
            set;
        }
        #endregion


        public override void Place()
        {
            // Only container-type doors toggle the wall collider around placement, mirroring the
            // arch so checks can see it.
            if (CraftingType.AttributeType == AttributeType.Container)
            {
                _wallCollider.enabled = true;
                base.Place();
                // Switched back off after base placement, so a placed container door keeps this
                // collider inactive until Destroy turns it on again.
                _wallCollider.enabled = false;
            }
            else
            {
                base.Place();
            }
        }

        public override void Destroy()
        {
            // For container doors the wall collider is re-enabled before destruction; other doors
            // ignore it.
            if (CraftingType.AttributeType == AttributeType.Container)
            {
                _wallCollider.enabled = true;
                base.Destroy();
            }
            else
            {
                base.Destroy();
            }
        }

        #region Interacting
        public bool Interact(IPlayer player)
        {
            this.Open();

            // Always reports the interaction as handled, whatever state the door was in.
            return true;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // Any held item is treated like an empty-handed use, so every interaction with an
            // object ends up running Open.
            return Interact(player);
        }
        #endregion
    }
}
