/*
 * Combinations flattens the categories into one sequence of recipes, and Find searches that
 * sequence by name for unlocking and for icons. The tree is static and shared: reading Categories
 * before Initialize has run triggers the read, so lookups work even before the scene's component
 * exists. Save and Load touch only two values per recipe, keyed by the recipe's name, while the
 * recipes themselves always come from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    // The recipe tree (categories, subcategories, combinations), read from
    // Resources/combinations.json in the data folder. Initialize reads it afresh, so every level starts
    // with the shipped unlocks. The component stands in the game scene; it saves and restores a
    // game's unlocks and crafted counts.
    public class CraftingCombinations : MonoBehaviour, IPersistentSaveable
    {
        private const string DATA_PATH = "Resources/combinations.json";

        /// <summary>
        /// Static, so every component and every static lookup share one tree.
        /// </summary>
        private static readonly List<CraftingCategory> _categories = new List<CraftingCategory>();
        private static bool _read;

        private bool _initialized;

        public static IList<CraftingCategory> Categories
        {
            get
            {
                // The first access reads the file; after that, the file is read again only by
                // explicit Initialize calls.
                if (!_read)
                {
                    Initialize();
                }
                return _categories;
            }
        }

        public static IEnumerable<CraftingCombination> Combinations => Categories.SelectMany(category => category.Subcategories).SelectMany(subcategory => subcategory.Combinations);

        public static void UnlockCombination(string name)
        {
            CraftingCombination combination = Find(name);
            // Unknown names are ignored.
            if (combination != null)
            {
                combination.Unlocked = true;
            }
        }

        public static Sprite GetCombinationIcon(string name)
        {
            return Find(name)?.Sprite;
        }

        private static CraftingCombination Find(string name)
        {
            // Case-insensitive, so "rope" and "Rope" find the same recipe; if two recipes share a
            // name, the first one wins.
            return Combinations.FirstOrDefault(combination => string.Equals(combination.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private void Awake()
        {
            _initialized = true;
        }

        public static void Initialize()
        {
            // Cleared first so that a second read replaces the tree instead of adding to it, which
            // also drops any unlocks made since.
            _categories.Clear();
            string path = Path.Combine(Application.dataPath, DATA_PATH);
            if (File.Exists(path))
            {
                JObject categories = new JObject(File.ReadAllText(path)).GetField("Categories");
                // A file with no Categories field gives an empty tree.
                foreach (JObject data in categories ? categories.Children : new List<JObject>())
                {
                    var category = new CraftingCategory();
                    // A category that fails to load is left out.
                    if (SavingUtilities.Load(category, data))
                    {
                        _categories.Add(category);
                    }
                }
            }
            else
            {
                Debug.LogError("CraftingCombinations::Initialize:: No crafting combinations at [" + path + "].");
            }
            // Set even when the file is missing, so Categories doesn't retry on every access and
            // the tree stays empty.
            _read = true;
        }

        // Each combination's unlock and crafted count, by name.
        public JObject Save()
        {
            var data = new JObject();
            foreach (CraftingCombination combination in Combinations)
            {
                var state = new JObject();
                state.AddField("Unlocked", combination.Unlocked);
                state.AddField("CraftedCount", combination.CraftedCount);
                data.AddField(combination.Name, state);
            }
            return data;
        }

        public void Load(JObject data)
        {
            foreach (CraftingCombination combination in Combinations)
            {
                // Recipes with no saved entry keep their current unlock and count.
                JObject state = data.GetField(combination.Name);
                if (state)
                {
                    combination.Unlocked = state.GetField("Unlocked").GetValue<bool>();
                    combination.CraftedCount = state.GetField("CraftedCount").GetValue<int>();
                }
            }
        }
    }
}
