/*
 * Turns the door into an interaction target: any interaction calls Open on this door, and saving
 * records whether it has been opened once and whether it is open now. Loading restores the
 * first-open flag and calls Open again when the door was saved open.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// Interactive wrapper that opens its door leaves and saves first-open and opened state.
	/// </summary>
	public class InteractiveObject_DOOR : InteractiveObject, IDoor, IBase
	{
		[SerializeField]
		private Door[] _doors;

		[SerializeField]
		private AudioClip _openSound;

		[SerializeField]
		private AudioClip _closeSound;

		/// <summary>
		/// Starts true for a freshly spawned door; Load overwrites it from the save.
		/// </summary>
		private bool _firstOpen = true;

		public override string GetInteractionDescription(IBase obj)
		{
			// The prompt follows IsOpened, so it reads OPEN while the door is closed and CLOSE
			// once it is open.
			return (!IsOpened) ? "OPEN" : "CLOSE";
		}

		public Door[] Doors => _doors;

		public AudioClip OpenSound => _openSound;

		public AudioClip CloseSound => _closeSound;

		public bool FirstOpen
		{
			get
			{
				return _firstOpen;
			}
			set
			{
				_firstOpen = value;
			}
		}

		public bool IsOpened { get; set; }

		public bool IsOpening { get; set; }

		public override bool Interact(IPlayer player)
		{
			// Calls Open whatever the current state is and reports the interaction as handled
			// every time.
			this.Open();
			return true;
		}

		public override bool InteractWithObject(IPlayer player, IBase obj)
		{
			// Interacting with a held object behaves exactly like a plain interaction.
			return Interact(player);
		}

		public override JObject Save()
		{
			JObject jObject = base.Save();
			jObject.AddField("firstOpen", JSerializer.Serialize(FirstOpen));
			jObject.AddField("opened", JSerializer.Serialize(IsOpened));
			return jObject;
		}

		public override void Load(JObject data)
		{
			base.Load(data);
			bool firstOpen = data.GetField("firstOpen").GetValue<bool>();
			_firstOpen = firstOpen;
			bool opened = data.GetField("opened").GetValue<bool>();
			// Only the opened state is replayed; a closed save leaves the door as spawned.
			if (opened)
			{
				this.Open();
			}
		}
	}
}
