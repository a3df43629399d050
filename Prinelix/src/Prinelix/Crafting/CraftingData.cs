/*
 * Builds the recipe tree that is saved to and loaded from JSON: a category holds subcategories,
 * each subcategory holds combinations, and each combination lists its material crafting types.
 * Each type turns itself into a JObject in Save and fills itself back from one in Load. Nested
 * objects pass through SavingUtilities. Lists are written as objects keyed by index and read back
 * by walking their children. Categories and subcategories add only children whose load succeeds,
 * while a combination rebuilds its material list from every entry.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Top level of the recipe tree: category, then subcategories, then combinations.
    /// </summary>
    public class CraftingCategory : ISaveable
    {
        #region Fields

        public string Name = "Category Name Here";

        /// <summary>
        /// Defaults to None on both parts, but Load always swaps in a fresh INVALID instance before
        /// reading, so this default never survives a load.
        /// </summary>
        public CraftingType ToolRequired = new CraftingType(AttributeType.None, InteractiveType.None);

        public List<CraftingSubcategory> Subcategories = new List<CraftingSubcategory>();

        #endregion

        #region Methods

        public JObject Save()
        {
            var data = new JObject();

            data.AddField("Name", Name);
            data.AddField("ToolRequired", SavingUtilities.Save(ToolRequired));

            var subs = new JObject();
            var i = 0;
            foreach (var subcategory in Subcategories)
            {
                var s = SavingUtilities.Save(subcategory);
                // Keys like "[0]" keep entries unique and in order; Load reads only the children,
                // not the keys.
                subs.AddField("[" + i++ + "]", s);
            }

            data.AddField("Subcategories", subs);

            return data;
        }

        public void Load(JObject data)
        {
            // Unlike Subcategories, Name is read with no null check, so the field must be present
            // in the data.
            Name = data.GetField("Name").GetValue<string>();

            var toolData = data.GetField("ToolRequired");
            // Starts as INVALID so a failed load stays recognisably invalid instead of None.
            ToolRequired = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
            SavingUtilities.Load(ToolRequired, toolData);

            var subs = data.GetField("Subcategories");
            // Subcategories are appended to the current list, so loading twice duplicates them.
            if (subs == null || subs.IsNull()) return;
            foreach (var sub in subs.Children)
            {
                var subcategory = new CraftingSubcategory();
                // SavingUtilities.Load reports success, and only subcategories that read
                // successfully join the list.
                if (SavingUtilities.Load(subcategory, sub))
                {
                    Subcategories.Add(subcategory);
                }
            }
        }

        #endregion
    }

    public class CraftingCombination : ISaveable
    {
        #region Fields

        public string Name = "Combination Name Here";

        public string Description = "";

        public bool IsExtension;

        public bool Unlocked = true;

        public bool Lockable;

        /// <summary>
        /// -1 means no craft limit.
        /// </summary>
        public int Limit = -1;

        /// <summary>
        /// CraftedCount is neither written by Save nor read by Load, so it is 0 after every load
        /// and IsLimited starts false unless Limit is 0.
        /// </summary>
        public int CraftedCount;

        public List<CraftingType> Materials = new List<CraftingType>();

        #endregion

        #region Properties

        /// <summary>
        /// Load fills this existing instance in place, so if CraftingType is missing from the data
        /// the None/None default stays.
        /// </summary>
        public CraftingType CraftingType { get; set; } = new CraftingType(AttributeType.None, InteractiveType.None);

        public string PrefabAssetPath { get; set; }

        public string SpriteAssetPath { get; set; }

        /// <summary>
        /// Sprite is not saved; Load rebuilds it from SpriteAssetPath.
        /// </summary>
        public Sprite Sprite;

        #region Read Only

        /// <summary>
        /// Once CraftedCount reaches a non negative Limit, the combination counts as limited.
        /// </summary>
        public bool IsLimited => Limit != -1 && CraftedCount >= Limit;

        /// <summary>
        /// For example, Lockable true and Unlocked false gives locked, while a combination with
        /// Lockable false is never locked whatever Unlocked says.
        /// </summary>
        public bool IsLocked => Lockable && !Unlocked;

        #endregion

        #endregion

        #region Methods

        public JObject Save()
        {
            var data = new JObject();

            // Name and Description are trimmed, so surrounding whitespace does not survive a save
            // and load round trip.
            data.AddField("Name", JSerializer.Serialize(Name.Trim()));
            data.AddField("Description", JSerializer.Serialize(Description.Trim()));
            // Trim throws on null, so both asset paths must be set before saving.
            data.AddField("PrefabAssetPath", JSerializer.Serialize(PrefabAssetPath.Trim()));
            data.AddField("SpriteAssetPath", JSerializer.Serialize(SpriteAssetPath.Trim()));
            data.AddField("Unlocked", JSerializer.Serialize(Unlocked));
            data.AddField("Lockable", JSerializer.Serialize(Lockable));
            data.AddField("Limit", JSerializer.Serialize(Limit));
            data.AddField("IsExtension", JSerializer.Serialize(IsExtension));

            var type = SavingUtilities.Save(CraftingType);
            data.AddField("CraftingType", type);

            var mats = new JObject();
            var i = 0;
            foreach (var material in Materials)
            {
                // Keys come out as "[0]Material", "[1]Material" and so on; Load walks the children
                // only, so the suffix has no effect on reading.
                mats.AddField("[" + i++ + "]" + "Material", material.Save());
            }

            data.AddField("Materials", mats);

            return data;
        }

        public void Load(JObject data)
        {
            // Name, Description, both asset paths and IsExtension are read with no null check, so
            // they must be present.
            Name = data.GetField("Name").GetValue<string>();

            Description = data.GetField("Description").GetValue<string>();

            PrefabAssetPath = data.GetField("PrefabAssetPath").GetValue<string>();

            SpriteAssetPath = data.GetField("SpriteAssetPath").GetValue<string>();
            // A null or empty path leaves Sprite as it was.
            if (!string.IsNullOrEmpty(SpriteAssetPath))
            {
                // Resources.Load expects a path under a Resources folder.
                Sprite = Resources.Load<Sprite>(SpriteAssetPath);
            }

            IsExtension = data.GetField("IsExtension").GetValue<bool>();

            var lockable = data.GetField("Lockable");
            // Lockable, Unlocked and Limit are optional, so older data keeps the defaults.
            if (lockable != null)
            {
                Lockable = lockable.GetValue<bool>();
            }

            var unlocked = data.GetField("Unlocked");
            if (unlocked != null)
            {
                Unlocked = unlocked.GetValue<bool>();
            }

            var limit = data.GetField("Limit");
            if (limit != null)
            {
                Limit = limit.GetValue<int>();
            }

            var type = data.GetField("CraftingType");
            if (type != null)
            {
                SavingUtilities.Load(CraftingType, type);
            }

            var mats = data.GetField("Materials");
            // When Materials is absent, this early return leaves the current list untouched.
            if (mats == null || mats.IsNull()) return;
            var materials = new List<CraftingType>();
            foreach (var material in mats.Children)
            {
                var mat = new CraftingType(AttributeType.INVALID, InteractiveType.INVALID);
                // The result of Load is ignored, so an entry that fails to read is still added and
                // may stay INVALID/INVALID.
                SavingUtilities.Load(mat, material);
                materials.Add(mat);
            }

            // Unlike categories, materials replace the whole list instead of being appended.
            Materials = materials;
        }

        #endregion
    }

    /// <summary>
    /// Middle tier of the tree, holding the combinations of one subcategory.
    /// </summary>
    public class CraftingSubcategory : ISaveable
    {
        #region Fields

        public string Name = "Subcategory Name Here";

        public List<CraftingCombination> Combinations = new List<CraftingCombination>();

        #endregion

        #region Methods

        public JObject Save()
        {
            var data = new JObject();
            // As in categories, Name is stored as a plain field value, not through
            // JSerializer.Serialize as combinations do.
            data.AddField("Name", Name);

            var combs = new JObject();
            var i = 0;
            foreach (var combination in Combinations)
            {
                var c = SavingUtilities.Save(combination);
                // Uses the same "[i]" key scheme as categories, for example "[0]", "[1]".
                combs.AddField("[" + i++ + "]", c);
            }

            data.AddField("Combinations", combs);

            return data;
        }

        public void Load(JObject data)
        {
            Name = data.GetField("Name").GetValue<string>();

            var combs = data.GetField("Combinations");
            // Combinations that fail to load are skipped.
            if (combs == null || combs.IsNull()) return;
            foreach (var comb in combs.Children)
            {
                var combination = new CraftingCombination();
                // Like subcategories in a category, loaded combinations are appended to the
                // existing list rather than replacing it.
                if (SavingUtilities.Load(combination, comb))
                {
                    Combinations.Add(combination);
                }
            }
        }

        #endregion
    }
}
