/*
 * Shows a hotbar of the first item in each occupied backpack slot and lets keys 1 to 9 select
 * those items. Pickupables reads the local player's backpack afresh on each access. Update
 * compares that list with the one last shown and, when they differ, stores the new list and
 * redraws the slot icons. shownPickupables is static, so all instances of the panel share it.
 */
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StrandedMod
{
    public class InventoryPanel : MonoBehaviour
    {
        void Awake()
        {
            // GetComponentsInChildren walks the hierarchy depth-first and includes this object
            // itself, so slots follow the layout order of every object whose name contains Holder.
            foreach (var child in gameObject.GetComponentsInChildren<RectTransform>())
            {
                if (child.name.Contains("Holder"))
                    slots.Add(child.gameObject);
            }
            // The panel starts hidden once its slots are collected.
            gameObject.SetActive(false);
        }

        readonly List<GameObject> slots = new List<GameObject>();
        private static IList<IPickupable> shownPickupables = new List<IPickupable>();

        /// <summary>
        /// True only when both lists have the same length and hold the same object at each index,
        /// so reordering counts as a change. Example: [axe, rope] does not match [rope, axe].
        /// </summary>
        static bool ListMatch =>
            Pickupables.Count == shownPickupables.Count && !Pickupables.Where((t, i) => t != shownPickupables[i]).Any();

        static IList<IPickupable> Pickupables
        {
            get
            {
                // Each guard returns an empty list, so callers never get null. A storage not named
                // Backpack also yields an empty list.
                if (Game.State == GameState.MainMenu)
                    return new List<IPickupable>();
                if (Singleton<DeveloperMode>.Instance == null)
                    return new List<IPickupable>();
                if (PlayerRegistry.LocalPlayer == null)
                    return new List<IPickupable>();
                if (PlayerRegistry.LocalPlayer.Inventory == null)
                    return new List<IPickupable>();
                if (PlayerRegistry.LocalPlayer.Inventory.GetSlotStorage() == null)
                    return new List<IPickupable>();
                if (PlayerRegistry.LocalPlayer.Inventory.GetSlotStorage().Name != "Backpack")
                    return new List<IPickupable>();
                // Only the first object of each non-empty slot is taken, in slot order. Example:
                // slots [axe], [], [rope, rope] give [axe, rope].
                return PlayerRegistry.LocalPlayer.Inventory.GetSlotStorage().SlotData
                    .Where(storageSlot => storageSlot.Objects.Count > 0).Select(storageSlot => storageSlot.Objects[0])
                    .ToList();
            }
        }

        void PickupablesListChanged()
        {
            
            // All slots are hidden first, so slots beyond the new count do not keep old icons.
            foreach (var slot in slots)
            {
                if (slot.gameObject.activeSelf)
                {
                    slot.gameObject.SetActive(false);
                }
            }

            if (shownPickupables.Count > 0)
            {
                // There must be at least as many slots as shown items; slot s shows item s.
                for (var s = 0; s < shownPickupables.Count; s++)
                {
                    slots[s].gameObject.SetActive(s <= shownPickupables.Count - 1);


                    if (s <= shownPickupables.Count - 1 && shownPickupables.Count > s)
                    {
                        // Index 1 is the second Image in hierarchy order under the slot, so each
                        // slot must contain at least two Images.
                        var img = slots[s].GetComponentsInChildren<Image>()[1];
                        var icon = Icons.GetMediumIcon(shownPickupables[s].CraftingType.AttributeType,
                            shownPickupables[s].CraftingType.InteractiveType);

                        // Falls back to the small icon when the type has no medium icon. If both
                        // are null, the sprite is cleared.
                        if (icon == null)
                        {
                            icon = Icons.GetSmallIcon(shownPickupables[s].CraftingType.AttributeType,
                                shownPickupables[s].CraftingType.InteractiveType);
                        }

                        img.sprite = icon;
                    }
                }
            }
            if (shownPickupables.Count == 0)
            {
                slots[0].gameObject.SetActive(false);
            }
        }

        void Update()
        {
            if (Game.State == GameState.MainMenu)
                return;
            if (LevelLoader.IsLoading)
                return;
            // Hotkeys are handled every frame, before the list comparison and regardless of its
            // result.
            SetupInput();
            if (ListMatch)
                return;
            // Pickupables builds a new list, so the stored snapshot does not change with the
            // backpack and the next ListMatch compares against it.
            shownPickupables = new List<IPickupable>();
            shownPickupables = Pickupables;
            PickupablesListChanged();
        }

        static void SetupInput()
        {
            // Key N selects the item at index N-1 only if that many items exist. For example,
            // pressing 3 with two items does nothing. Each check rebuilds the list through
            // Pickupables.
            if (Input.GetKeyDown(KeyCode.Alpha1) && Pickupables.Count > 0)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[0]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha2) && Pickupables.Count > 1)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[1]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha3) && Pickupables.Count > 2)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[2]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha4) && Pickupables.Count > 3)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[3]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha5) && Pickupables.Count > 4)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[4]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha6) && Pickupables.Count > 5)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[5]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha7) && Pickupables.Count > 6)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[6]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha8) && Pickupables.Count > 7)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[7]);
            }

            if (Input.GetKeyDown(KeyCode.Alpha9) && Pickupables.Count > 8)
            {
                PlayerRegistry.LocalPlayer.Holder.Select(Pickupables[8]);
            }
        }
    }
}
