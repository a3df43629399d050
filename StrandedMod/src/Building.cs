using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using StrandedMod.Settings;
using UnityEngine;

namespace StrandedMod
{
    // Free crafting: while the setting is on, every combination needs no materials (the crafting
    // menu then counts it as craftable and nothing is used up); the lists come back when it is off.
    // NoHammer is read by the crafting menu itself.
    public class Building : MonoBehaviour
    {
        private readonly Dictionary<CraftingCombination, List<CraftingType>> materials = new Dictionary<CraftingCombination, List<CraftingType>>();

        // Checked each frame, so combinations loaded later (a new game) are covered too.
        private void Update()
        {
            bool free = ModSettingsManager.ModSettings.GeneralSettings.FreeCrafting;
            foreach (CraftingCombination combination in CraftingCombinations.Combinations)
            {
                if (free && combination.Materials.Count > 0)
                {
                    materials[combination] = combination.Materials;
                    combination.Materials = new List<CraftingType>();
                }
                else if (!free && materials.TryGetValue(combination, out List<CraftingType> list))
                {
                    combination.Materials = list;
                    materials.Remove(combination);
                }
            }
        }

        private void OnDestroy()
        {
            foreach (KeyValuePair<CraftingCombination, List<CraftingType>> pair in materials)
                pair.Key.Materials = pair.Value;
            materials.Clear();
        }
    }
}
