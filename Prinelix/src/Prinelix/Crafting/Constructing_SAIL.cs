/*
 * Toggles a vehicle movement component between raised and lowered. Each interaction plays a sound,
 * flips the state and calls Operate with true when raising and false when lowering. After
 * placement, and after loading through the deferred list, the movement component is given the
 * structure's rigidbody to drive.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Constructing_SAIL : Constructing, IInteractable, IBase, IVehicle
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private VehicleMovementBase _vehicleMovement;

        [SerializeField]
        private AudioSource _audioSource;

        /// <summary>
        /// This class does not save it, so it starts lowered.
        /// </summary>
        private bool _raised;
        
        public bool CanInteract { get; set; } = true;
        
        string IInteractable.GetInteractionDescription(IBase obj)
        {
            // The label names the action the next interaction will perform.
            return _raised ? "LOWER" : "RAISE";
        }

        public VehicleMovementBase VehicleMovement
        {
            get => _vehicleMovement;
        }
        
        public override void Place()
        {
            base.Place();
            // Must follow base.Place, which assigns Structure through CheckStructure.
            this._vehicleMovement.Rigidbody = Structure.rigidbody;
        }
        
        public virtual bool Interact(IPlayer player)
        {
            this._audioSource.Play();
            if (!this._raised)
            {
                _vehicleMovement.Operate(player, true);
                this._raised = true;
                return true;
            }
            
            if (this._raised)
            {
                _vehicleMovement.Operate(player, false);
                this._raised = false;
                return  true;
            }

            return false;
        }
        
        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            // Interacting while holding an object behaves the same as an empty-handed toggle.
            return Interact(player);
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // Wired up through the deferred list so that the structure's rigidbody is read only
            // after that list runs.
            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                VehicleMovement.Rigidbody = Structure.rigidbody;
            });
        }

        GameObject IBase.gameObject
        {
            get => gameObject;
        }
    }
}
