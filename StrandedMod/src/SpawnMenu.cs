/*
 * Builds the buttons once, in Awake. Catalogue sorts every crafting combination and catalogue
 * prefab into seven lists, and each list becomes buttons whose click stores a choice in Spawner's
 * static fields. A pick sets either CachedObject or CachedBuildingObject and clears the other, so
 * Spawner holds at most one choice at a time. The full-health flag is kept per building path in
 * MaxHealthDict, and moving the toggle rewrites the entry for the building currently picked.
 */
using System.Collections.Generic;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Utilities;
using StrandedMod.SpawnMenuHolder;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace StrandedMod
{
    // The spawn catalogue as SMButtonHolder buttons under "Content": the crafting combinations (made
    // through the crafter, by prefab path) and the game's prefab catalogue (copied, by prefab id). A
    // click picks what Spawner makes on the middle mouse button; a building is made at full health
    // while MaxHealthToggle is on.
    public class SpawnMenu : MonoBehaviour
    {
        /// <summary>
        /// Awake needs a MaxHealthToggle under this panel and uses it without a null check; its
        /// state is read again on each building pick.
        /// </summary>
        private Toggle maxHealth;

        private void Awake()
        {
            maxHealth = transform.SearchTransform<Toggle>("MaxHealthToggle");
            maxHealth.onValueChanged.AddListener(value =>
            {
                // Only a path already in MaxHealthDict is updated. A crafting pick never gets an
                // entry, so moving the toggle then changes nothing.
                if (Spawner.CachedBuildingObject != null && Spawner.MaxHealthDict.ContainsKey(Spawner.CachedBuildingObject))
                    Spawner.MaxHealthDict[Spawner.CachedBuildingObject] = value;
            });

            // A later run adds another SpawnMenu, which lists the catalogue afresh.
            Transform content = transform.SearchTransform("Content");
            // Any buttons already under Content are removed first, so the list is not doubled.
            BravaNia.DestroyAllChildren(content);

            Details details = Catalogue();
            // Each lambda captures the loop's detail, and foreach gives every iteration its own
            // variable, so each button keeps its own path.
            foreach (Detail detail in details.Buildings.Building)
                AddButton(content, detail, () => PickCombination(detail.Path, true));
            foreach (Detail detail in details.Craftings.Crafting)
                AddButton(content, detail, () => PickCombination(detail.Path, false));
            // These five lists share one action, and their Path holds a prefab id rather than an
            // asset path.
            foreach (Detail[] category in new[] { details.Placeables.Placeable, details.Tools.Tool, details.Foods.Food, details.Medicals.Medical, details.Extras.Extra })
                foreach (Detail detail in category)
                    AddButton(content, detail, () => PickPrefab(detail.Path));
        }

        /// <summary>
        /// Selects a combination by its prefab asset path. For a building, the toggle's current
        /// state is recorded for that path, overwriting any earlier value.
        /// </summary>
        private void PickCombination(string path, bool building)
        {
            Spawner.CachedObject = null;
            Spawner.CachedBuildingObject = path;
            if (building)
                Spawner.MaxHealthDict[path] = maxHealth.isOn;
        }

        /// <summary>
        /// When the lookup gives null, CachedObject stays null while the building choice is still
        /// cleared, so nothing is picked.
        /// </summary>
        private static void PickPrefab(string prefabId)
        {
            SaveablePrefab prefab = Prefabs.GetPrefab(prefabId);
            Spawner.CachedObject = prefab != null ? prefab.gameObject : null;
            Spawner.CachedBuildingObject = null;
        }

        /// <summary>
        /// Copies the bundle's button under content and names it and its label after the detail.
        /// The Icon sprite is loaded from Resources only when both an Icon child and an icon path
        /// exist; catalogue prefabs carry no icon path, so they keep the button's own image.
        /// </summary>
        private static void AddButton(Transform content, Detail detail, UnityAction pick)
        {
            GameObject button = Instantiate(LoadAssetBundle.SpawnMenuButton, content, false);
            button.name = detail.Name;
            button.GetComponentInChildren<Text>().text = detail.Name;
            Image icon = button.transform.SearchTransform<Image>("Icon");
            if (icon != null && !string.IsNullOrEmpty(detail.Icon))
                icon.sprite = Resources.Load<Sprite>(detail.Icon);
            button.GetComponent<Button>().onClick.AddListener(pick);
        }

        // Combinations whose prefab is a construction are buildings; catalogue prefabs are sorted by
        // kind, or by the prefix of their interactive type (TOOLS_, FOOD_, MEAT_, MEDICAL_).
        private static Details Catalogue()
        {
            var buildings = new List<Detail>();
            var craftings = new List<Detail>();
            foreach (CraftingCombination combination in CraftingCombinations.Combinations)
            {
                // Combinations without a prefab path are skipped, since the spawn is keyed by that
                // path.
                if (string.IsNullOrEmpty(combination.PrefabAssetPath))
                    continue;
                var detail = new Detail { Name = combination.Name, Path = combination.PrefabAssetPath, Icon = combination.SpriteAssetPath };
                (Crafter.FindPrefab(combination.PrefabAssetPath) is Constructing ? buildings : craftings).Add(detail);
            }

            var placeables = new List<Detail>();
            var tools = new List<Detail>();
            var foods = new List<Detail>();
            var medicals = new List<Detail>();
            var extras = new List<Detail>();
            Prefabs.Initialize();
            foreach (PrefabReference reference in Prefabs.PrefabReferences)
            {
                // References whose prefab is missing are skipped.
                if (reference.Prefab == null)
                    continue;
                var detail = new Detail { Name = reference.Prefab.name, Path = reference.PrefabId };
                var baseObject = reference.Prefab as BaseObject;
                // A prefab that is not a BaseObject, or has no crafting type, gets an empty string
                // that matches no prefix, so it lands in extras; an interactive type beginning
                // MEAT_ goes to foods.
                string type = baseObject != null && baseObject.CraftingType != null ? baseObject.CraftingType.InteractiveType.ToString() : string.Empty;
                // Constructing is tested first, so a construction is placeable whatever its type
                // prefix.
                if (reference.Prefab is Constructing)
                    placeables.Add(detail);
                else if (type.StartsWith("TOOLS_"))
                    tools.Add(detail);
                else if (type.StartsWith("FOOD_") || type.StartsWith("MEAT_"))
                    foods.Add(detail);
                else if (type.StartsWith("MEDICAL_"))
                    medicals.Add(detail);
                else
                    extras.Add(detail);
            }

            // Each list becomes the matching array of the Details holder, in the order it was
            // enumerated.
            return new Details
            {
                Buildings = new Buildings2 { Building = buildings.ToArray() },
                Craftings = new Craftings { Crafting = craftings.ToArray() },
                Placeables = new Placeables { Placeable = placeables.ToArray() },
                Tools = new Tools { Tool = tools.ToArray() },
                Foods = new Foods { Food = foods.ToArray() },
                Medicals = new Medicals { Medical = medicals.ToArray() },
                Extras = new Extras { Extra = extras.ToArray() }
            };
        }
    }
}
