/*
 * Uses a serialized slot storage as the player's backpack: Awake names it, initializes it and
 * hooks its push and pop events, and save and load pass straight through to it. The first
 * successful push shows a notification that names the key bound to the menu toggle. A pop
 * re-parents the item under the dynamic parent of the world object that Start looks up.
 */
using System.Collections.Generic;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities.UGUI;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Pairs a crafting type with a list of stored objects; the list is created with the slot and
    /// has no setter, so callers change it in place rather than replace it.
    /// </summary>
    public class StorageSlot<TStoredType>
    {
        public CraftingType CraftingType { get; set; }
        public IList<TStoredType> Objects { get { return _objects; } }

        private List<TStoredType> _objects = new List<TStoredType>();
    }

    public class Inventory : MonoBehaviour, ISlotStorageProvider<IPickupable>, ISaveable
    {
        #region Fields
        [SerializeField]
        private SlotStorage _slotStorage;

        private bool _firstPush = true;
        private IDynamicParentProvider _dynamicParenter;

        private StorageSlot<IPickupable> _selectedSlot;
        #endregion

        #region Methods

        #region Public
        #region ISlotStorageProvider Members
        public ISlotStorage<IPickupable> GetSlotStorage()
        {
            return _slotStorage;
        }
        #endregion
        #endregion
        #region Private
        #region MonoBehaviour Methods

        private void Awake()
        {
            _slotStorage.Name = "Backpack";
            // The name is set before Initialize, and the handlers are hooked only after it, so
            // they never see pushes made during initialization.
            _slotStorage.Initialize();

            _slotStorage.Pushed += SlotStorage_Pushed;
            _slotStorage.Popped += SlotStorage_Popped;
        }

        private void Start()
        {
            _dynamicParenter = FindObjectOfType<StrandedWorld>() as IDynamicParentProvider;
        }

        private void OnDestroy()
        {
            _slotStorage.Pushed -= SlotStorage_Pushed;
            _slotStorage.Popped -= SlotStorage_Popped;
        }

        #endregion

        private void SlotStorage_Pushed(IPickupable pickupable, bool success)
        {
            if (!success) return;
            // Only the first successful push in this component's lifetime raises the hint; a
            // failed push returns before the flag is touched, so the hint still waits for the next
            // success.
            if (_firstPush)
            {
                var player = Rewired.ReInput.players.GetPlayer(0);
                var keyString = RewiredUtilities.GetActionElementName(player, ActionType.ToggleMenu);
                EventManager.RaiseEvent(new NewNotificationEvent(new Notification($"The {pickupable.GetDisplayName()} has been stored in your {("Backpack").FormatColor("FFE400")}. Press [{keyString.FormatColor("FFE400")}] to open your Backpack.", 8f, false)));
                _firstPush = false;
            }
        }

        private void SlotStorage_Popped(IPickupable pickupable)
        {
            // The parent is cleared before the dynamic parent is stored and applied by Parent();
            // if Start has not run yet, or no world object was found, the stored parent is null.
            pickupable.transform.parent = null;
            pickupable.TransformParent = _dynamicParenter?.GetParent();
            pickupable.Parent();
        }
        #endregion
        #region ISaveable Members

        public JObject Save()
        {
            var data = _slotStorage.Save();
            return data;
        }

        public void Load(JObject data)
        {
            _slotStorage.Load(data);
        }

        #endregion

        #endregion
    }
}
