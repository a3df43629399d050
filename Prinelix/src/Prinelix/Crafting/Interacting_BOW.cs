/*
 * A bow held by the local player that fires arrows taken from the player's storage. Hold hides the
 * loaded arrow and clears the reloaded flag when the bow is put away, and enables the BowString
 * only while held. Reload and ValidateSecondary show a proxy arrow dressed like a matching stored
 * arrow; PreSecondary pulls the string, UseSecondary pops that arrow, aims and launches it, and
 * PostSecondary plays the pullback-release animation.
 */
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Utilities;
using Prinelix.Crafting;

namespace Prinelix.Crafting
{
    public class Interacting_BOW : ConstructionObject, IChargeable, IUseable, IAnimatablePrimary, IBase, IReloadable, IAnimatableSecondary
    {
        [SerializeField]
        private bool _canUseSecondary;
        public bool CanUseSecondary { get { return _canUseSecondary; } set { _canUseSecondary = value; } }

        private bool _reloaded;
        public bool Reloaded { get { return _reloaded; } }

        [Header("SECONDARY ANIMATIONS")]
        [SerializeField]
        private AnimationType _secondaryIdle;
        public AnimationType SecondaryIdle { get { return _secondaryIdle; } }

        [SerializeField]
        private AnimationType _secondary;
        public AnimationType Secondary { get { return _secondary; } }

        [SerializeField]
        private AnimationType _reloadAnimation;
        public AnimationType ReloadAnimation { get { return _reloadAnimation; } }

        [Header("SECONDARY AUDIO")]
        [SerializeField]
        private AudioClip _secondaryChargeClip;
        public AudioClip SecondaryChargeClip { get { return _secondaryChargeClip; } }

        [SerializeField]
        private AudioClip _secondaryUseClip;
        public AudioClip SecondaryUseClip { get { return _secondaryUseClip; } }

        /// <summary>
        /// Used only for its crafting type, which decides which stored items count as arrows.
        /// </summary>
        [SerializeField]
        private Interacting_ARROW _arrowPrefab;
        [SerializeField]
        private float _arrowSpeed;
        /// <summary>
        /// Display-only arrow on the bow, shown while loaded and hidden on firing or when the bow
        /// is put away.
        /// </summary>
        [SerializeField]
        private BaseObjectProxy _arrowProxy;

        [SerializeField]
        private BowString _bowString;

        [SerializeField]
        private float _arrowSpread = 0.3f;

        public override void Hold(bool holding)
        {
            base.Hold(holding);
            
            
            if(!holding)
            {
                _arrowProxy.gameObject.SetActive(false);
                _reloaded = false;
            }
            if(_bowString)
            {
                _bowString.enabled = holding;
            }


        }
        /// <summary>
        /// Matches by interactive type only, so any item sharing the arrow prefab's type is
        /// accepted.
        /// </summary>
        public bool CanReloadWith(IPickupable pickupable)
        {
            return (pickupable.CraftingType.InteractiveType == _arrowPrefab.CraftingType.InteractiveType);
        }

        /// <summary>
        /// Reloaded only records whether a matching arrow was in storage at that moment; no arrow
        /// leaves storage until UseSecondary.
        /// </summary>
        public void Reload()
        {
            _reloaded = ValidateSecondary(null);
        }

        public bool ValidateSecondary(IBase obj)
        {
            var arrow = PlayerRegistry.LocalPlayer.Holder.Storage.Get<Interacting_ARROW>(_arrowPrefab.CraftingType);
            if (arrow != null)
            {
                // The proxy borrows the stored arrow's mesh and material so it looks like the
                // arrow that will actually fire.
                _arrowProxy.MeshFilter.sharedMesh = arrow.Proxy.MeshFilter.sharedMesh;
                _arrowProxy.MeshRenderer.sharedMaterial = arrow.Proxy.MeshRenderer.sharedMaterial;
                _arrowProxy.gameObject.SetActive(true);
                return true;
            }
            return false;
        }

        public void PreSecondary()
        {
            if(_bowString)
            {
                _bowString.Pullback();
            }
        }

        public void UseSecondary()
        {
            var arrow = PlayerRegistry.LocalPlayer.Holder.Storage.Get<Interacting_ARROW>(_arrowPrefab.CraftingType);
            if (arrow != null)
            {
                // The arrow leaves storage before launch, starts at the proxy's position, and is
                // aimed at the point 5 units along the camera ray.
                PlayerRegistry.LocalPlayer.Holder.Storage.Pop(arrow);
                arrow.transform.position = _arrowProxy.transform.position;
                PrinelixRay ray = PlayerRegistry.LocalPlayer.PlayerCamera.GetRay(5f);
                arrow.transform.LookAt(ray.EndPoint);

                // Keeps the launched arrow from colliding with the bow it leaves.
                Physics.IgnoreCollision(arrow.GetComponent<Collider>(), GetComponent<Collider>(), true);

                arrow.ProjectileMovement.enabled = true;
                arrow.ProjectileMovement.Fire();

                // Player velocity is added so the arrow keeps the shooter's motion; running 4
                // units/s along the aim with _arrowSpeed 30 gives about 34 units/s.
                arrow.rigidbody.AddForce(PlayerRegistry.LocalPlayer.Movement.CharacterController.velocity + arrow.transform.forward * _arrowSpeed, ForceMode.VelocityChange);
                _arrowProxy.gameObject.SetActive(false);

                // The bow must be reloaded before the next shot shows an arrow again.
                _reloaded = false;

                if(_bowString)
                {
                    _bowString.Release();
                }
            }
        }

        public void PostSecondary()
        {
            if(_bowString)
            {
                _bowString.Pullback_Release();
            }
        }

    }
}
