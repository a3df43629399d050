/*
 * A throwable spear that can impale and carry one killable object, such as a fish it hits, and
 * save that catch along with itself. A hit runs DamageObject, which first tries StabObject to
 * attach the target to the spear's anchor and falls back to normal damage only for sharks. While a
 * catch is attached, _attachedChild blocks throwing and turns primary use and interaction into
 * picking the catch up, and Holder_PickupCallback clears it once that pickup completes. Save
 * writes the catch either as full prefab data or as a reference id, and Load rebuilds or finds it
 * and stabs it again.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Utilities;
using Prinelix.Crafting;

namespace Prinelix.Crafting
{
    public class ConstructionObject_SPEAR : ProjectileObject, IChargeable, IUseable, IAnimatablePrimary, IBase, IReloadable, IAnimatableSecondary, IProjectile
    {
        /// <summary>
        /// Point where a stabbed object is parented with zero local offset, and the point tested
        /// against a fish's hit area.
        /// </summary>
        [SerializeField]
        private Transform _spearAttachingAnchor;
        [SerializeField]
        private bool _canUseSecondary;
        public bool CanUseSecondary { get { return _canUseSecondary; } set { _canUseSecondary = value; } }

        /// <summary>
        /// When false, fish get no CheckHit test and are stabbed only if they are IKillable
        /// themselves.
        /// </summary>
        [SerializeField]
        private bool _canSpearFish;

        /// <summary>
        /// Starts true and nothing in this class clears it; CanReloadWith also refuses every item.
        /// </summary>
        private bool _reloaded = true;
        public bool Reloaded { get { return _reloaded; } }

        //Secondary Animations
        [Header("Secondary Animations")]
        [SerializeField]
        private AnimationType _secondaryIdle;
        public AnimationType SecondaryIdle { get { return _secondaryIdle; } }

        [SerializeField]
        private AnimationType _secondary;
        public AnimationType Secondary { get { return _secondary; } }

        [SerializeField]
        private AnimationType _reloadAnimation;
        public AnimationType ReloadAnimation { get { return _reloadAnimation; } }

        //Secondary Audio
        [Header("Secondary Audio")]
        [SerializeField]
        private AudioClip _secondaryChargeClip;
        public AudioClip SecondaryChargeClip { get { return _secondaryChargeClip; } }

        [SerializeField]
        private AudioClip _secondaryUseClip;
        public AudioClip SecondaryUseClip { get { return _secondaryUseClip; } }

        /// <summary>
        /// Applied as an instant velocity change along the aimed forward direction, so the result
        /// does not depend on the rigidbody's mass.
        /// </summary>
        [SerializeField]
        private float _spearSpeed;

        /// <summary>
        /// Current impaled object, null when nothing is carried; set only by StabObject and cleared
        /// only by Holder_PickupCallback.
        /// </summary>
        private IKillable _attachedChild;

        /// <summary>
        /// With a catch attached, any real target fails; with no target, the check passes if the
        /// catch fits in storage or nothing is held, and otherwise falls through to the base check
        /// as in the no-catch case.
        /// </summary>
        public override bool ValidatePrimary(IBase obj)
        {
            if (!_attachedChild.IsNullOrDestroyed())
            {
                if (!obj.IsNullOrDestroyed())
                {
                    return false;
                }
                if(PlayerRegistry.LocalPlayer.Holder.Storage.CanPush(_attachedChild)||PlayerRegistry.LocalPlayer.Holder.CurrentObject.IsNullOrDestroyed())
                {
                    return true;
                }
            }
            return base.ValidatePrimary(obj);
        }

        /// <summary>
        /// Throwing is refused while anything is impaled; the target argument is ignored.
        /// </summary>
        public bool ValidateSecondary(IBase obj)
        {
            if (!_attachedChild.IsNullOrDestroyed())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when a catch exists and the holder accepts it; the callback then
        /// detaches it and makes the spear non-interactive.
        /// </summary>
        public override bool Interact(IPlayer player)
        {
            if(!_attachedChild.IsNullOrDestroyed())
            {
                if(PlayerRegistry.LocalPlayer.Holder.Pickup(_attachedChild, Holder_PickupCallback, true))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Base use runs only when a catch is attached, and runs whether or not the pickup
        /// succeeds.
        /// </summary>
        public override void Use(IPlayer player)
        {
            if(!_attachedChild.IsNullOrDestroyed())
            {
                PlayerRegistry.LocalPlayer.Holder.Pickup(_attachedChild, Holder_PickupCallback, true);
                base.Use(player);
            }
        }
        /// <summary>
        /// Undoes the locks StabObject put on the catch and forgets it, so ValidateSecondary allows
        /// throwing again.
        /// </summary>
        private void Holder_PickupCallback()
        {
            _attachedChild.EnablePhysics();
            _attachedChild.CanPickUp = true;
            _attachedChild.CanParent = true;
            _attachedChild = null;
            CanInteract = false;
        }
        public void PreSecondary()
        {
        }

        /// <summary>
        /// Drops the spear from the hand first so it flies free, then aims at the point 7 units
        /// along the camera ray; LookAt must come before AddForce because the force uses the new
        /// transform.forward.
        /// </summary>
        public void UseSecondary()
        {
            PlayerRegistry.LocalPlayer.Holder.DropCurrent();
            ProjectileMovement.enabled = true;
            ProjectileMovement.Fire();
            PrinelixRay ray = PlayerRegistry.LocalPlayer.PlayerCamera.GetRay(7f);
            transform.LookAt(ray.EndPoint);
            rigidbody.AddForce( transform.forward * _spearSpeed , ForceMode.VelocityChange);
        }

        public void PostSecondary()
        {
        }
        public bool CanReloadWith(IPickupable pickupable)
        {
            return false;
        }

        public void Reload()
        {
        }

        /// <summary>
        /// A successful stab deals no base damage; a failed stab damages only sharks, and every
        /// other target takes nothing.
        /// </summary>
        public override void DamageObject(IBase obj)
        {
            if(!StabObject(obj))
            {
                if (obj.CraftingType.InteractiveType == InteractiveType.ANIMALS_SHARK)
                {
                    base.DamageObject(obj);
                }
                
            }
            
        }
        /// <summary>
        /// Returns true when something was attached. A fish whose hit area contains the anchor
        /// point is replaced by whatever CatchFish returns, so the attached object can differ from
        /// the one struck.
        /// </summary>
        private bool StabObject(IBase obj)
        {
            IKillable killable = obj as IKillable;
            if (_canSpearFish)
            {
                Interactive_FISHES fish = obj as Interactive_FISHES;
                if(fish != null)
                {
                    if(fish.CheckHit(_spearAttachingAnchor.position))
                    {
                        killable = fish.CatchFish();
                    }
                }
            }
            
            if (!killable.IsNullOrDestroyed())
            {
                _attachedChild = killable;
                // Living targets are killed and lose their rigidbody; dead ones keep it, and
                // physics is disabled in both cases.
                if (killable.IsAlive)
                {
                    killable.Kill();
                    killable.rigidbody.Destroy();
                }

                killable.DisablePhysics();
                killable.transform.CheckForProjectilesInChildren();
                // The catch is detached from its old parent, parented to the anchor through
                // Parent(), then snapped to the anchor's origin and rotation.
                killable.transform.parent = null;
                killable.TransformParent = _spearAttachingAnchor;
                killable.Parent();
                killable.transform.localPosition = Vector3.zero;
                killable.transform.localRotation = Quaternion.identity;

                // These locks stop the catch being grabbed or reparented directly; the spear
                // becomes interactive instead so Interact can hand it over.
                killable.CanPickUp = false;
                killable.CanParent = false;
                CanInteract = true;
                return true;
            }
            return false;
        }

        public override JObject Save()
        {
            JObject data = base.Save();

            if (!_attachedChild.IsNullOrDestroyed())
            {
                // In the local player's storage the catch is written as full prefab data under
                // AttachedChildData; otherwise only its reference id goes under AttachedChild.
                if(PlayerRegistry.LocalPlayer.Holder.Storage.Has(this))
                {
                    JObject childData = _attachedChild.SavePrefabToJObject();
                    data.AddField("AttachedChildData", childData);
                }
                else
                {
                    data.AddField("AttachedChild", JSerializer.Serialize(_attachedChild.ReferenceId));
                }
            }

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // The keys childData and child are read as alternatives when AttachedChildData or
            // AttachedChild are absent.
            JObject childData = data.GetField("AttachedChildData");
            if(!childData)
            {
                childData = data.GetField("childData");
            }

            if (childData)
            {
                // Full data names its prefab; a new instance is made from it, loaded, and stabbed
                // onto the spear.
                string prefabId = childData.GetField("prefab").GetValue<string>();
                var prefab = Prefabs.CreatePrefabFromId(prefabId);
                if(prefab)
                {

                    InteractiveObject interactive = prefab.GetComponent<InteractiveObject>();
                    if (SavingUtilities.Load(interactive, childData))
                    {
                        StabObject(interactive);
                    }
                    else
                    {
                        Debug.LogError("InteractiveObject_SPEAR::Load:: Error loading manually saved child. Object has now been destroyed.");
                        // An instance that fails to load is destroyed so no loose copy stays in
                        // the scene.
                        interactive.gameObject.Destroy();
                    }
                }
                else
                {
                    Debug.LogError("InteractiveObject_SPEAR::Load:: Error creating manually saved child.");
                }
            }
            else
            {
                JObject referenceData = data.GetField("AttachedChild");
                if (!referenceData)
                {
                    referenceData = data.GetField("child");
                }

                if(referenceData)
                {
                    string childReferenceData = referenceData.GetValue<string>(); 
                    // The lookup runs later through the level loader's deferred list rather than
                    // now, so objects loaded after the spear can still be found by reference id.
                    LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                    {
                        var interactive = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(childReferenceData);
                        if (interactive)
                        {
                            StabObject(interactive);
                        }
                        else
                        {
                            Debug.LogError("InteractiveObject_SPEAR::Load:: Error finding child.");
                        }

                    });
                }

            }
        }
    }
}
