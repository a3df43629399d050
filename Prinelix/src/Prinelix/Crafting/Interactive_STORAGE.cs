/*
 * Storage container whose slots are filled lazily on first open. Saved slot data is loaded if
 * present; otherwise optional random loot is spawned once. Loaded data is held raw in _storageData
 * until then. Save writes the live slots if they were modified, otherwise that raw data unchanged,
 * so an unopened container round-trips its save. Display name changes are pushed to the slot
 * storage and to StorageNameChanged listeners.
 */
using UnityEngine;
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting
{
	public class Interactive_STORAGE : InteractiveObject, ISlotStorageProvider<IPickupable>
	{
		[SerializeField]
		private SlotStorage _slotStorage;

		[SerializeField]
		private bool _spawnItemLoot;

		[SerializeField]
		private LootSpawn.LootItem[] _itemLoot;

		private JObject _storageData;

		private bool _lootspawned;

		public ISlotStorage<IPickupable> GetSlotStorage()
		{
			return _slotStorage;
		}

		public event System.Action<string> StorageNameChanged;
		protected virtual void OnStorageNameChanged()
		{
			StorageNameChanged?.Invoke(DisplayName);
		}

		protected override void OnDisplayNameChanged()
		{
			base.OnDisplayNameChanged();
			_slotStorage.Name = DisplayName;
			OnStorageNameChanged();
		}

		protected override void Awake()
		{
			base.Awake();
			_slotStorage.Name = DisplayName;
			_slotStorage.Opened += SlotStorage_Opened;
			_slotStorage.Initialize();
		}

		private void OnDestroy()
		{
			_slotStorage.ClearEventSubscribers();
			StorageNameChanged = null;
		}

		private void SlotStorage_Opened()
		{
			// Saved data wins over loot, and the Loaded check stops it from being applied again on
			// later opens.
			if (_storageData != null && !_storageData.IsNull() && !_slotStorage.Loaded)
			{
				StorageUtilities.LoadStorage(_slotStorage, _storageData);
			}
			else if (_spawnItemLoot)
			{
				if (!_lootspawned)
				{
					_lootspawned = true;
					for (int i = 0; i < _slotStorage.SlotCount; i++)
					{
						// Each slot gets one independent Random.value roll. A roll whose chosen
						// entry has no item skips that slot, and a spawned object that cannot be
						// picked up is logged and destroyed.
						float itemChance = Random.value;
						var itemPrefab = LootSpawn.ChooseItem(_itemLoot, itemChance).Item;
						if (itemPrefab != null)
						{
							var instance = Instantiate(itemPrefab);
							var pickupable = instance.GetComponent<InteractiveObject>();
							if (pickupable != null && pickupable.CanPickUp)
							{
								_slotStorage.Push(pickupable);
							}
							else
							{
								Debug.LogWarning("Interactive Storage :: Failed to generate Item - " + instance.name);
								Utilities.BravaNia.Destroy(instance);
							}
						}
					}
				}
			}
		}

		public override Prinelix.Serialization.Json.JObject Save()
		{
			var jdata = base.Save();
			var jstorage = _slotStorage.Modified ? _slotStorage.Save() : _storageData;
			if (jstorage != null)
			{
				jdata.AddField("Storage", jstorage);
			}
			return jdata;
		}

		public override void Load(Prinelix.Serialization.Json.JObject data)
		{
			base.Load(data);
			_storageData = data.GetField("Storage");
			if (_storageData != null)
			{
				// A present Storage field, even a JSON null, marks loot as already spawned, so a
				// reloaded container never rolls loot.
				_lootspawned = true;
			}
		}
	}
}
