/*
 * Life raft that anyone can ride as a passenger, while a player holding a paddle can also take
 * control. InteractWithObject picks the mode from the held object. Without a paddle it falls back
 * to Interact's ride or stop-riding toggle. With one it tries to start or stop operating first,
 * and only then riding. When the movement component reports a change of control, the local
 * player's paddle proxy is shown or hidden and a deployed sea anchor is pulled in. Saving and
 * loading carry the hooked paddle, the anchor and the storage as optional named fields.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(PaddleVehicleMovement))]
	public class InteractiveObject_LIFERAFT : InteractiveObject, IVehicle
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private VehicleMovementBase _vehicleMovement;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Buoyancy _buoyancy;

		[PREFAB_PROCESSOR_GetComponentInChildren]
		[SerializeField]
		private Constructing_HOOK _paddleHook;

		[PREFAB_PROCESSOR_GetComponentInChildren]
		[SerializeField]
		private Interactive_SEA_ANCHOR _seaAnchor;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Interactive_RAFT_STORAGE _raftStorage;

		private GameObject _proxy;

		#region IVehicle implementation

		public override string GetInteractionDescription(IBase obj)
		{
			var paddle = obj as Interactive_PADDLE;

			if (paddle == null)
			{
				// A seat found under the local player's Id means they are already aboard.
				// Otherwise a seat found for id -1 offers riding along, and with neither the
				// prompt is empty.
				var passengerSeat = this._vehicleMovement.GetPassengerSeat(PlayerRegistry.LocalPlayer.Id);
				if (passengerSeat != null)
				{
					return "STOP RIDING";
				}
				else
				{
					var freeSeat = this._vehicleMovement.GetPassengerSeat(-1);
					if (freeSeat != null)
					{
						return "RIDE ALONG";
					}
					return string.Empty;
				}
			}
			else return "OPERATE";
		}

		public VehicleMovementBase VehicleMovement => _vehicleMovement;

		#endregion

		public Buoyancy Buoyancy => _buoyancy;
		public Constructing_HOOK PaddleHook => _paddleHook;

		protected override void Awake()
		{
			base.Awake();
			this.VehicleMovement.Rigidbody = rigidbody;
		}

		protected override void Start()
		{
			base.Start();
			// The paddle proxy comes from the local player's holder and is fetched once here;
			// ShowPaddle does nothing while it is null.
			this._proxy = PlayerRegistry.LocalPlayer.Holder.Proxies.GetProxy(AttributeType.None, InteractiveType.TOOLS_PADDLE);
			this._vehicleMovement.Operated += this.VehicleMovement_Operated;
		}

		private void OnDestroy()
		{
			this._vehicleMovement.Operated -= this.VehicleMovement_Operated;
		}

		private void VehicleMovement_Operated(bool operated)
		{
			this.ShowPaddle(operated);
			if (operated)
			{
				// Taking control retrieves a deployed sea anchor; releasing control leaves the
				// anchor as it is.
				if (_seaAnchor.Deployed)
				{
					_seaAnchor.Retrieve();
				}
			}
		}

		public override bool Interact(IPlayer player)
		{
			// behave like a passenger vehicle
			if (_vehicleMovement.StartRiding(player))
			{
				player.Movement.Vehicle = this;
				return true;
			}

			if (_vehicleMovement.StopRiding(player))
			{
				player.Movement.Vehicle = null;
				return true;
			}

			return false;
		}

		public override bool InteractWithObject(IPlayer player, IBase obj)
		{
			var paddle = obj as Interactive_PADDLE;

			if (paddle == null)
			{
				// behave like a passenger vehicle
				return Interact(player);
			}

			// special case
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

			// behave like a passenger vehicle
			if (_vehicleMovement.StartRiding(player))
			{
				player.Movement.Vehicle = this;
				return true;
			}

			if (_vehicleMovement.StopRiding(player))
			{
				player.Movement.Vehicle = null;
				return true;
			}
			return false;
		}

		private void ShowPaddle(bool show)
		{
			if (this._proxy != null)
			{
				if (show)
				{
					// The activeSelf checks keep HideCurrent and ShowCurrent paired: each runs
					// only when the proxy actually changes state, so repeated Operated events with
					// the same value do not hide or show the held item twice.
					if (!this._proxy.activeSelf)
					{
						PlayerRegistry.LocalPlayer.Holder.HideCurrent();
						this._proxy.SetActive(true);
					}
				}
				else
				{
					if (this._proxy.activeSelf)
					{
						PlayerRegistry.LocalPlayer.Holder.ShowCurrent();
						this._proxy.SetActive(false);
					}
				}
			}
		}

		#region ISave implementation
		public override JObject Save()
		{
			var jdata = base.Save();

			// The paddle is saved only while the hook holds a live attached object. Each field is
			// written only when its saved data is non-null and not a JSON null.
			if (!BravaNia.IsNullOrDestroyed(_paddleHook.Attached))
			{
				var jpaddle = SavingUtilities.Save(_paddleHook);
				if (jpaddle != null && !jpaddle.IsNull())
				{
					jdata.AddField("Paddle", jpaddle);
				}
			}

			var janchor = SavingUtilities.Save(_seaAnchor);
			if (janchor != null && !janchor.IsNull())
			{
				jdata.AddField("Anchor", janchor);
			}

			var jstorage = _raftStorage.Save();
			if (jstorage != null && !jstorage.IsNull())
			{
				jdata.AddField("Storage", jstorage);
			}

			return jdata;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			// Each field is optional; a missing one skips loading that child, which then keeps
			// whatever state it already has.
			var jpaddle = data.GetField("Paddle");
			if (jpaddle != null)
			{
				SavingUtilities.Load(_paddleHook, jpaddle);
			}
			var janchor = data.GetField("Anchor");
			if (janchor != null)
			{
				SavingUtilities.Load(_seaAnchor, janchor);
			}
			var jstorage = data.GetField("Storage");
			if (jstorage != null)
			{
				SavingUtilities.Load(_raftStorage, jstorage);
			}
		}
		#endregion


		GameObject IBase.gameObject => base.gameObject;
	}
}
