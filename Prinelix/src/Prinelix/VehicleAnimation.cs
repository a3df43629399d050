/*
 * Plays character animations on the local player in response to a vehicle's events. Start
 * subscribes to Operated and Using and OnDestroy unsubscribes, so the handlers stop once the
 * component is gone.
 */
using UnityEngine;


namespace Prinelix
{
    public class VehicleAnimation : MonoBehaviour
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private VehicleMovementBase _vehicleMovement = null;
        [SerializeField]
        private AnimationClip _idle = null;
        [SerializeField]
        private AnimationClip _using = null;

        private void Start()
        {
            if (_vehicleMovement != null)
            {
                _vehicleMovement.Operated += VehicleMovement_Operated;
                _vehicleMovement.Using += VehicleMovement_Using;
            }

            // Initialise runs after subscription, so subclasses get a setup hook with the handlers
            // already attached.
            Initialise();
        }

        private void OnDestroy()
        {
            if (_vehicleMovement != null)
            {
                _vehicleMovement.Operated -= VehicleMovement_Operated;
                _vehicleMovement.Using -= VehicleMovement_Using;
            }
        }

        protected virtual void Initialise() { }

        protected virtual void VehicleMovement_Operated(bool active)
        {
            // Only the start of operating plays the idle clip, and stopping leaves the animation
            // alone; the clip is played by name on the local player, whoever operates.
            if (active)
            {
                if (_idle != null)
                {
                    PlayerRegistry.LocalPlayer.Character.PlayIdleAnimation(_idle.name);
                }
            }
        }

        protected virtual void VehicleMovement_Using()
        {
            if (_using != null)
            {
                PlayerRegistry.LocalPlayer.Character.PlayAnimation(_using.name);
            }
        }
    }
}
