/*
 * Buildable vehicle piece that lets a player take or release control through a movement component.
 * Placing or loading it hands the structure's rigidbody to that component. Interacting first tries
 * to start operating and, failing that, to stop, and records the result on the player's movement
 * as the current vehicle. A wall collider is turned on only while base placement runs, and again
 * before destruction.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting
{
	public class Constructing_VEHICLE : Constructing, IInteractable, IVehicle
	{
		[SerializeField]
		private bool _canInteract;

		/// <summary>
		/// Let the unit move on its own
		/// </summary>
		[PREFAB_PROCESSOR_GetComponent]
		[FormerlySerializedAs("_vehicle")]
		[SerializeField]
		private VehicleMovementBase _vehicleMovement;

		/// <summary>
		/// Special case of a wall Collider which we must unset during blueprints
		/// </summary>
		[SerializeField]
		private Collider _wallCollider;

		#region IVehicle implementation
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
		string IInteractable.GetInteractionDescription(IBase obj)
		{
			// An overturned vehicle offers no prompt at all, while an upright one always offers
			// operating.
			if (_vehicleMovement.IsOverturned())
				return string.Empty;
			return "OPERATE";
		}
		public VehicleMovementBase VehicleMovement => _vehicleMovement;
		public IPlayer Operator { get; set; }

		public virtual bool Interact(IPlayer player)
		{
			bool startOperating = _vehicleMovement.StartOperating(player);
			if (startOperating)
			{
				player.Movement.Vehicle = this;
				return true;
			}
			bool stopOperating = _vehicleMovement.StopOperating(player);
			if (stopOperating)
			{
				player.Movement.Vehicle = null;
				return true;
			}
			return false;
		}

		public bool InteractWithObject(IPlayer player, IBase obj)
		{
			return Interact(player);
		}

		public override void Place()
		{
			// The wall collider is enabled only for the duration of base.Place and is switched off
			// again right after, so the placed vehicle has it disabled.
			if (_wallCollider) _wallCollider.enabled = true;
			base.Place();
			if (_wallCollider) _wallCollider.enabled = false;
			VehicleMovement.Rigidbody = this.Structure.rigidbody;
		}

		public override void Destroy()
		{
			if (_wallCollider) _wallCollider.enabled = true;
			base.Destroy();
		}

		protected override Placement CheckPlacement(Placement placement)
		{
			return placement;
		}
		#endregion

		public override void Load(JObject data)
		{
			base.Load(data);
			// The rigidbody hookup is queued on the current loader's deferred list rather than
			// done here, so it runs when that list is processed, after base.Load has returned.
			LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
			{
				this.VehicleMovement.Rigidbody = this.Structure.rigidbody;
			});
		}

		GameObject IBase.gameObject => base.gameObject;
	}
}
