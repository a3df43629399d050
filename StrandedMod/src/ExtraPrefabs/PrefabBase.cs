/*
 * Registers a new item with existing game tables and returns its GameObject. CreateGameObject adds
 * the item's icon under its CraftingType to the private small and medium icon dictionaries of
 * Icons. It then moves the object onto the interactive-objects layer. It also builds an audio
 * combo for its InteractiveType by copying the clips of a combo already registered with that same
 * type. Create bundles the inputs, and PrivateFieldValue is the reflection helper that reaches the
 * icon dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace StrandedMod.ExtraPrefabs
{
    public static class PrefabBase
    {
        /// <summary>
        /// Read-only inputs for CreateGameObject; the one sprite serves for both icon sizes.
        /// </summary>
        public struct Create
        {
            public GameObject Obj { get; }

            public Sprite Icon { get; }

            public CraftingType CraftingType { get; }

            public InteractiveType InteractiveType { get; }

            public Create(GameObject obj, Sprite icon, CraftingType craftingType, InteractiveType interactiveType)
            {
                Obj = obj;
                Icon = icon;
                CraftingType = craftingType;
                InteractiveType = interactiveType;
            }
        }

        /// <summary>
        /// Returns the passed object itself, not a copy, after registering it; returns null during
        /// shutdown.
        /// </summary>
        public static GameObject CreateGameObject(PrefabBase.Create current)
        {
            if (Game.State == GameState.Shutdown)
                return null;

            GameObject obj = current.Obj;

            Dictionary<CraftingType, Sprite> smallIcons = (Dictionary<CraftingType, Sprite>)PrivateFieldValue(typeof(Icons), typeof(Icons), "_smallIcons");
            // Existing entries win: a CraftingType already in the dictionary keeps its current
            // icon.
            if (!smallIcons.ContainsKey(current.CraftingType))
                smallIcons.Add(current.CraftingType, current.Icon);

            Dictionary<CraftingType, Sprite> mediumIcons = (Dictionary<CraftingType, Sprite>)PrivateFieldValue(typeof(Icons), typeof(Icons), "_mediumIcons");
            if (!mediumIcons.ContainsKey(current.CraftingType))
                mediumIcons.Add(current.CraftingType, current.Icon);

            obj.transform.SetLayerRecursively(Layers.INTERACTIVE_OBJECTS);

            AudioManager.AudioCombo newCombo = new AudioManager.AudioCombo();
            AudioManager.AudioCombo existingCombo = Singleton<AudioManager>.Instance.Combos.Find(delegate (AudioManager.AudioCombo m)
            {
                return m.Type == current.InteractiveType;
            });
            // With no combo for this InteractiveType, the object is returned without any audio
            // change.
            if (existingCombo == null)
                return obj;
            newCombo.Combos = existingCombo.Combos;
            newCombo.SplitClip = existingCombo.SplitClip;
            newCombo.Type = current.InteractiveType;

            if (!Singleton<AudioManager>.Instance.Combos.Contains(newCombo))
                Singleton<AudioManager>.Instance.Combos.Add(newCombo);

            return obj;
        }

        /// <summary>
        /// Searches non-public instance and static fields. For a static field GetValue ignores the
        /// instance argument, and a missing field yields null.
        /// </summary>
        private static object PrivateFieldValue(this Type classType, object classInstance, string fieldName) => classType.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)?.GetValue(classInstance);
    }
}
