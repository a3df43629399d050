/*
 * Builds the gun's prefab from the bundle's model and icon. NewAk47 creates the extended type
 * whose Type forms the CraftingType used here and in Ak47.Awake.
 */
using Prinelix;
using Prinelix.Crafting;
using UnityEngine;

namespace StrandedMod.ExtraPrefabs
{
    public static class PrefabHolder
    {
        /// <summary>
        /// A static initializer, so it runs only once, on first access. If the game is shutting
        /// down at that moment, this stays null for the rest of the run.
        /// </summary>
        public static GameObject Ak47GameObject { get; } = PrefabBase.CreateGameObject(new PrefabBase.Create(LoadAssetBundle.Ak47, LoadAssetBundle.Ak47Icon, new CraftingType(AttributeType.Tools, NewAk47().Type), InteractiveType.TOOLS_AK47));

        public static InteractiveTypeExtension.ExtendedInteractiveObject NewAk47() => new InteractiveTypeExtension.ExtendedInteractiveObject("TOOLS_AK47", InteractiveType.TOOLS_AK47);
    }
}
