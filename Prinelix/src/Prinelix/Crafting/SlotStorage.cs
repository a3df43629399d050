/*
 * Keeps IPickupable items in a list of slots, each stacking a single crafting type up to a stack
 * size. Push asks FindSlot for a slot of the same type with room, else the first empty one, and
 * Add takes the item out of the world; Pop removes it from its slot, reactivates it and releases
 * it. Listeners hear pushes (with a success flag), pops, selection, opening and closing through
 * events. Save writes each slot's items as prefab data keyed by index, and Load rebuilds them into
 * the slot of the same index. Slots are created lazily by Initialize, which FindSlot and Load both
 * call.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using StrandedMod.Settings;
using UnityEngine;

namespace Prinelix.Crafting
{
    // A container of slots; each slot stacks up to SlotSize items of one crafting type. Stored items
    // are taken out of the world (stored, inactive, unparented) and come back released when popped.
    [Serializable]
    public class SlotStorage : ISlotStorage<IPickupable>
    {
        /// <summary>
        /// Key of the slot table in the saved data; Save and Load must use the same key.
        /// </summary>
        private const string SLOTS_FIELD = "Slots";

        /// <summary>
        /// Initialize adds slots until the list reaches this count, but it never removes slots.
        /// </summary>
        [SerializeField] private int _slotCount = 10;
        /// <summary>
        /// Stack size used by SlotSize when the mod settings are not available.
        /// </summary>
        [SerializeField] private int _slotSize = 4;

        /// <summary>
        /// Starts empty and is filled by Initialize, so SlotData has no slots until something calls
        /// it.
        /// </summary>
        private List<StorageSlot<IPickupable>> _slots = new List<StorageSlot<IPickupable>>();

        public string Name { get; set; }

        // Loaded once saved contents were read in; Modified once anything was pushed or popped.
        public bool Loaded { get; private set; }
        public bool Modified { get; private set; }

        public int SlotCount => _slotCount;
        public IList<StorageSlot<IPickupable>> SlotData => _slots;

        public IList<IPickupable> Storage
        {
            get
            {
                // Builds a new flat list on each call, in slot order and then stacking order;
                // changing that list leaves the slots untouched.
                var items = new List<IPickupable>();
                foreach (StorageSlot<IPickupable> slot in _slots)
                {
                    items.AddRange(slot.Objects);
                }
                return items;
            }
        }

        public event Action<IPickupable> SelectionChanged;
        public event Action<IPickupable> Popped;
        public event Action<IPickupable, bool> Pushed;
        public event Action Opened;
        public event Action Closed;

        public void Initialize()
        {
            // Only appends slots, so calling it again keeps existing slots and their contents.
            while (_slots.Count < _slotCount)
            {
                _slots.Add(new StorageSlot<IPickupable>());
            }
        }

        public void ClearEventSubscribers()
        {
            // Setting the events to null drops every listener at once.
            SelectionChanged = null;
            Popped = null;
            Pushed = null;
            Opened = null;
            Closed = null;
        }

        public void Open()
        {
            Opened?.Invoke();
        }

        public void Close()
        {
            Closed?.Invoke();
        }

        public bool CanPush(IPickupable obj)
        {
            // An item that is already stored passes without needing room. Any other item needs
            // FindSlot to return a slot, and that search also prunes destroyed entries.
            return !obj.IsNullOrDestroyed() && (Has(obj) || FindSlot(obj.CraftingType) != null);
        }

        public bool Push(IPickupable obj)
        {
            if (!CanPush(obj))
            {
                // Listeners are told about refused pushes too, with false as the flag.
                Pushed?.Invoke(obj, false);
                return false;
            }
            // Pushing an item that is already stored raises Pushed with true, but the item does
            // not move and Modified is not set.
            if (!Has(obj))
            {
                Add(FindSlot(obj.CraftingType), obj);
                Modified = true;
            }
            Pushed?.Invoke(obj, true);
            return true;
        }

        public void Pop(IPickupable obj)
        {
            StorageSlot<IPickupable> slot = SlotOf(obj);
            // An item that is in no slot is ignored, and no event is raised.
            if (slot == null)
            {
                return;
            }
            // The slot keeps its CraftingType after it empties; FindSlot treats any empty slot as
            // free, and Add sets the type again.
            slot.Objects.Remove(obj);
            Modified = true;
            // A destroyed item is still removed from its slot and reported through Popped, but it
            // is not reactivated.
            if (!obj.IsNullOrDestroyed())
            {
                obj.gameObject.SetActive(true);
                obj.Release();
            }
            Popped?.Invoke(obj);
        }

        // Selects the next stored item of the same type as the given one, if there is one.
        public void PopNext(IPickupable obj)
        {
            if (obj.IsNullOrDestroyed())
            {
                return;
            }
            // Takes the first item of that type in slot order, which can be obj itself if obj is
            // still stored. Nothing is popped here; only SelectionChanged is raised.
            IPickupable next = Get<IPickupable>(obj.CraftingType);
            if (next != null)
            {
                Select(next);
            }
        }

        public bool Has(IPickupable obj)
        {
            return SlotOf(obj) != null;
        }

        public void Select(IPickupable obj)
        {
            SelectionChanged?.Invoke(obj);
        }

        public T Get<T>() where T : class, IPickupable
        {
            // A null type matches any item, so this returns the first live T in any slot.
            return Get<T>(null);
        }

        // The first stored T, of the given crafting type when one is given (wildcards allowed).
        public T Get<T>(CraftingType craftingType) where T : class, IPickupable
        {
            foreach (StorageSlot<IPickupable> slot in _slots)
            {
                foreach (IPickupable obj in slot.Objects)
                {
                    // The cast to object makes the null check a reference comparison, so any ==
                    // operator on CraftingType is not used.
                    if (obj is T item && !obj.IsNullOrDestroyed() && ((object)craftingType == null || craftingType.Equals(obj.CraftingType)))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public JObject Save()
        {
            JObject data = new JObject();
            JObject slots = new JObject();
            // Every slot gets an entry, even an empty one, so the saved indices match the slot
            // indices; for example Slots → "[0]" → { "[0]": item, "[1]": item }.
            for (int i = 0; i < _slots.Count; i++)
            {
                JObject items = new JObject();
                // n counts only the items that saved, so item keys stay contiguous when
                // SavePrefabToJObject returns null for one of them.
                int n = 0;
                foreach (IPickupable obj in _slots[i].Objects)
                {
                    JObject item = SavingUtilities.SavePrefabToJObject(obj);
                    if (item != null)
                    {
                        items.AddField("[" + n++ + "]", item);
                    }
                }
                slots.AddField("[" + i + "]", items);
            }
            data.AddField(SLOTS_FIELD, slots);
            return data;
        }

        // Recreates the saved items into their slots; this is not a modification.
        public void Load(JObject data)
        {
            // Creates the slots that will receive the items; items already in the slots are not
            // cleared.
            Initialize();
            JObject slots = data.GetField(SLOTS_FIELD);
            // Stops at the shorter of the saved slots and the current slots, so extra saved slots
            // are skipped. When the field is missing, nothing loads but Loaded is still set.
            for (int i = 0; slots && i < slots.Children.Count && i < _slots.Count; i++)
            {
                // Items go straight into their saved slot through Add, without FindSlot's type and
                // stack-size checks, and Modified is left unchanged.
                foreach (JObject itemData in slots.Children[i].Children)
                {
                    SaveablePrefab prefab = SavingUtilities.LoadPrefabFromJData(itemData);
                    // Only a BaseObject that also implements IPickupable is accepted; anything
                    // else is logged as an error.
                    IPickupable item = prefab != null ? prefab.GetComponent<BaseObject>() as IPickupable : null;
                    if (item != null)
                    {
                        Add(_slots[i], item);
                    }
                    else
                    {
                        Debug.LogError("SlotStorage::Load:: Error loading an item of [" + Name + "].");
                    }
                }
            }
            // Set even when some of the items failed to load.
            Loaded = true;
        }

        private void Add(StorageSlot<IPickupable> slot, IPickupable obj)
        {
            // The first item placed in an empty slot sets the slot's type; later items are added
            // without a type check, because the caller chose the slot.
            if (slot.Objects.Count == 0)
            {
                slot.CraftingType = obj.CraftingType;
            }
            slot.Objects.Add(obj);
            obj.Store();
            // Unparenting means the stored item no longer moves with its former parent and is not
            // destroyed along with it.
            obj.transform.parent = null;
            obj.gameObject.SetActive(false);
        }

        // A slot of the same type with room, else the first empty one.
        private StorageSlot<IPickupable> FindSlot(CraftingType craftingType)
        {
            // Makes sure the slots exist before the search.
            Initialize();
            StorageSlot<IPickupable> empty = null;
            foreach (StorageSlot<IPickupable> slot in _slots)
            {
                // Goes backwards so that RemoveAt does not skip the entry after each removed one.
                for (int i = slot.Objects.Count - 1; i >= 0; i--)
                {
                    if (slot.Objects[i].IsNullOrDestroyed())
                    {
                        slot.Objects.RemoveAt(i);
                    }
                }
                // Example: slot 0 is empty and slot 1 holds 3 logs with a stack size of 4. Pushing
                // a log returns slot 1, because the scan continues past empty slots. If slot 1
                // held 4 logs, slot 0 would be returned.
                if (slot.Objects.Count == 0)
                {
                    empty = empty ?? slot;
                }
                else if (slot.CraftingType == craftingType && slot.Objects.Count < SlotSize(craftingType))
                {
                    return slot;
                }
            }
            return empty;
        }

        // The mod's stack sizes, once its settings are loaded (as the game reads its other settings),
        // by kind, else the backpack's or another storage's size; without them, _slotSize.
        private int SlotSize(CraftingType craftingType)
        {
            // Falls back to _slotSize when there are no mod settings or no stack-size section.
            StackSizeSettings sizes = ModSettingsManager.ModSettings?.StackSizeSettings;
            if (sizes == null)
            {
                return _slotSize;
            }
            switch (craftingType.InteractiveType)
            {
                case InteractiveType.CONTAINER: return sizes.Container;
                case InteractiveType.CRAFTING_LOG: return sizes.Log;
                case InteractiveType.TOOLS_ARROW: return sizes.BowArrow;
                // Only the exact, case-sensitive name "Backpack" uses the main stack size.
                default: return Name == "Backpack" ? sizes.StackSize : sizes.OtherStackSize;
            }
        }

        private StorageSlot<IPickupable> SlotOf(IPickupable obj)
        {
            // Searches linearly and returns the first slot whose list contains the item.
            foreach (StorageSlot<IPickupable> slot in _slots)
            {
                if (slot.Objects.Contains(obj))
                {
                    return slot;
                }
            }
            return null;
        }
    }
}
