using StrandedMod.Settings;
using UnityEngine;

namespace StrandedMod
{
    // Starts the mod when the engine loads the game: one object, kept across scenes, that loads the
    // bundle and the settings (their Awake runs as they are added) before ModContainer starts.
    public static class StrandedModMain
    {
        public static GameObject ModContainer;

        [RuntimeInitializeOnLoadMethod]
        private static void Initialize()
        {
            if (ModContainer != null)
                return;

            ModContainer = new GameObject("ModContainer");
            Object.DontDestroyOnLoad(ModContainer);
            ModContainer.AddComponent<LoadAssetBundle>();
            ModContainer.AddComponent<ModSettingsManager>();
            ModContainer.AddComponent<global::StrandedMod.ModContainer>();
        }
    }
}
