/*
 * A construction piece that serves as an anchor holding one attachable object. When a player
 * interacts while holding an object, that object is attached if it passes the type mask. It is
 * posed by combining the hook's anchor offset with the object's own anchor. While something is
 * held, the hook can be neither damaged nor interacted with, until the object raises Detached.
 * CheckStructure does nothing, so placing a hook neither creates nor joins a structure. Saves
 * record the held object's reference id, and loading re-attaches it later through the loader's
 * deferred list.
 */
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Action = System.Action;

namespace Prinelix.Crafting
{
    public class Constructing_HOOK : Constructing, IInteractable, IBase, IAttachingAnchor
    {
        [SerializeField] private bool _canInteract;

        [Header("ATTACHING")]
        [SerializeField]
        private StaticAttachingAnchor _attachingPosition;
        
        /// <summary>
        /// A null or empty mask accepts any interactive type.
        /// </summary>
        [SerializeField]
        private List<InteractiveType> _attachingMask;
        [SerializeField]
        private Rigidbody _anchorRigidbody;
        
        /// <summary>
        /// At most one object is held at a time.
        /// </summary>
        private IAttachable _attached;

        public bool CanInteract
        {
            get
            {
                return _canInteract;
            }
            set
            {
                _canInteract = value;
            }
        }

        /// <summary>
        /// Shows ATTACH only when the hook is free and the object passes CanAttach, and DETACH
        /// whenever something is held, whatever the player is holding.
        /// </summary>
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            if (BravaNia.IsNullOrDestroyed(obj))
            {
                return string.Empty;
            }

            if (_attached == null)
            {
                var attachable = obj as IAttachable;
                if (CanAttach(attachable))
                {
                    return "ATTACH";
                }
            }

            if (_attached != null)
            {
                return "DETACH";
            }

            return string.Empty;
        }

        Vector3 IAttachingAnchor.GetPosition()
        {
            // Turns the anchor's local offset into world space using this hook's rotation.
            return transform.position + (transform.rotation * _attachingPosition.GetPosition());
        }

        Quaternion IAttachingAnchor.GetRotation()
        {
            return transform.rotation * _attachingPosition.GetRotation();
        }

        bool IAttachingAnchor.IsKinematic()
        {
            // A missing rigidbody counts as kinematic.
            return _anchorRigidbody == null || _anchorRigidbody.isKinematic;
        }

        public IAttachingAnchor AttachingPosition
        {
            get => _attachingPosition;
        }

        public IAttachable Attached
        {
            get => _attached;
        }
        
        public bool Interact(IPlayer player)
        {
            // Interacting with empty hands never does anything.
            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // The player's drop callback runs only when an attach succeeds, before the object is
            // moved.
            return Attach(obj, player.Holder.DropCurrent);
        }

        public bool Attach(IBase obj, Action onAttached = null)
        {
            // A held object that has been destroyed counts as free, so a new object can take its
            // place.
            if (!BravaNia.IsNullOrDestroyed(_attached))
            {
                return false;
            }
            
            var attachable = obj as IAttachable;
            if (CanAttach(attachable))
            {
                onAttached?.Invoke();

                Attach(attachable);

                return true;
            }

            return false;
        }

        private void Attach(IAttachable attachable)
        {
            _attached = attachable;
            // Rotation is set first because the offset below reads the attached object's new
            // rotation.
            _attached.transform.rotation = transform.rotation * (_attachingPosition.GetRotation() * _attached.AttachingAnchor.GetRotation());
            
            var myPosition = transform.rotation * _attachingPosition.GetPosition();
            var otherPosition = _attached.transform.rotation * _attached.AttachingAnchor.GetPosition();
            // Position is the hook's position plus its rotated anchor offset plus the object's
            // rotated anchor offset.
            _attached.transform.position = transform.position + myPosition + otherPosition;
            
            _attached.Attach(this);
            // Subscribing here lets the object's own detach event release the hook.
            _attached.Detached += Attachable_Detached;
            
            this.IsDamageable = false;
            this.CanInteract = false;
        }

        private void Detach()
        {
            // Unsubscribes and restores damage and interaction only while the held object still
            // exists.
            if (!BravaNia.IsNullOrDestroyed(_attached))
            {
                _attached.Detached -= Attachable_Detached;
                _attached = null;
                
                this.IsDamageable = true;
                this.CanInteract = true;
            }
        }

        private void Attachable_Detached(IAttachable attachable)
        {
            Detach();
        }
        
        /// <summary>
        /// Left empty, so Structure is never set by placement, and Destroy skips
        /// RemoveConstruction.
        /// </summary>
        public override void CheckStructure()
        {
        }

        private bool CanAttach(IAttachable attachable)
        {
            return !BravaNia.IsNullOrDestroyed(attachable)
                && attachable.CanAttach
                && (this._attachingMask == null || this._attachingMask.Count == 0 || this._attachingMask.Contains(attachable.CraftingType.InteractiveType));
        }

        public override JObject Save()
        {
            var result = base.Save();
            
            if (!BravaNia.IsNullOrDestroyed(_attached))
            {
                // The held object is stored by reference id only, and only if it still exists.
                result.AddField("Attached", _attached.ReferenceId);
            }

            return result;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            
            var attachedData = data.GetField("Attached");
            if ( attachedData != null )
            {
                // The lookup is postponed to the loader's deferred list; if the object is not
                // found or is not IAttachable, the hook stays empty.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    var attachedName = attachedData.GetValue<string>();
                    var attachedBase = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(attachedName);
                    if (attachedBase != null)
                    {
                        if (attachedBase is IAttachable attachable)
                        {
                            // Uses the private overload, which skips both the occupancy check and
                            // the mask check.
                            Attach(attachable);
                        }
                    }
                });
            }
        }

        GameObject IBase.gameObject
        {
            get => gameObject;
        }
    }
}
