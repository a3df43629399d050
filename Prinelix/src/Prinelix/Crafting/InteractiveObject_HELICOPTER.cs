/*
 * Helicopter object whose movement component receives the object's rigidbody in Awake. The
 * movement component reports engine state back through its Operated event, which drives the prompt
 * text. Interaction toggles control: start operating if possible, otherwise stop, updating the
 * player's current vehicle to match. Loading a save turns interaction back on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
	public class InteractiveObject_HELICOPTER : InteractiveObject, IInteractable, IVehicle
	{
		[SerializeField]
		private Transform _operatingPosition;

		[SerializeField]
		private VehicleSeat[] _passengerSeats;

		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private VehicleMovementBase _vehicleMovement;

		private bool _operating;

		#region IVehicle implementation

		string IInteractable.GetInteractionDescription(IBase obj)
		{
			// An overturned helicopter shows no prompt unless its engine is running, so a running
			// one can still be stopped.
			if (this._vehicleMovement.IsOverturned() && !_operating)
				return string.Empty;
			else return _operating ? "STOP ENGINE" : "START ENGINE";
		}

		public IPlayer Operator { get; set; }

		public Transform OperatingPosition => _operatingPosition;

		public VehicleSeat[] PassengerSeats => _passengerSeats;

		public VehicleMovementBase VehicleMovement => _vehicleMovement;

		#endregion

		protected override void Awake()
		{
			base.Awake();
			this._vehicleMovement.Rigidbody = rigidbody;
		}

		protected override void Start()
		{
			base.Start();
			// Subscribed in Start and removed in OnDestroy; _operating only mirrors the last value
			// the movement component reported and is never set by Interact itself.
			this._vehicleMovement.Operated += this.VehicleMovement_Operated;
		}

		private void OnDestroy()
		{
			this._vehicleMovement.Operated -= this.VehicleMovement_Operated;
		}

		private void VehicleMovement_Operated(bool value)
		{
			this._operating = value;
		}

		public override bool Interact(IPlayer player)
		{
			bool startOperating = this._vehicleMovement.StartOperating(player);
			if (startOperating)
			{
				player.Movement.Vehicle = this;
				return true;
			}
			bool stopOperating = this._vehicleMovement.StopOperating(player);
			if (stopOperating)
			{
				player.Movement.Vehicle = null;
				return true;
			}
			return false;
		}

		public override bool InteractWithObject(IPlayer player, IBase obj)
		{
			return Interact(player);
		}

		public override void Load(Prinelix.Serialization.Json.JObject data)
		{
			base.Load(data);
			CanInteract = true;
		}

		public override bool CanInteract { get; set; } = true;

		GameObject IBase.gameObject
		{
			get
			{
				return base.gameObject;
			}
		}
	}
}
