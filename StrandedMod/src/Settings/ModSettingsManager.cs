/*
 * Holds the loaded ModSettings in a static property, filled when this component's Awake calls
 * Load. Load reads StrandedMod.json from the folder above Application.dataPath. If the file is
 * missing, Revert first stores all-default settings and writes them, so the read that follows
 * finds the new file. Save overwrites the whole file with the current settings.
 */
using System.IO;

using UnityEngine;

namespace StrandedMod.Settings
{
    public class ModSettingsManager : MonoBehaviour
    {
        /// <summary>
        /// Null until Load has run, so other code should read it only after this component's Awake.
        /// </summary>
        public static ModSettings ModSettings { get; private set; }

        private void Awake()
        {
            Load();
        }

        public static void Save()
        {
            using (StreamWriter streamWriter = new StreamWriter(Application.dataPath + "/../StrandedMod.json"))
            {
                streamWriter.Write(ModSettings.ToJson(ModSettings));
                streamWriter.Close();
            }
        }

        private static void Load()
        {
            if (!File.Exists(Application.dataPath + "/../StrandedMod.json"))
                Revert();

            using (StreamReader streamReader = new StreamReader(Application.dataPath + "/../StrandedMod.json"))
            {
                ModSettings settings = ModSettings.FromJson(streamReader.ReadToEnd());
                streamReader.Close();

                // Sections missing from the file get their constructor defaults, so after Load no
                // section is null.
                if (settings.GeneralSettings == null)
                    settings.GeneralSettings = new GeneralSettings();
                if (settings.InputSettings == null)
                    settings.InputSettings = new InputSettings();
                if (settings.PlayerTweaks == null)
                    settings.PlayerTweaks = new PlayerTweaks();
                if (settings.WeatherSettings == null)
                    settings.WeatherSettings = new WeatherSettings();
                if (settings.StackSizeSettings == null)
                    settings.StackSizeSettings = new StackSizeSettings();

                ModSettings = settings;
            }
        }

        /// <summary>
        /// Replaces the in-memory settings with defaults and writes them at once, overwriting any
        /// existing file.
        /// </summary>
        private static void Revert()
        {
            ModSettings = new ModSettings
            {
                GeneralSettings = new GeneralSettings(),
                InputSettings = new InputSettings(),
                PlayerTweaks = new PlayerTweaks(),
                WeatherSettings = new WeatherSettings(),
                StackSizeSettings = new StackSizeSettings()
            };

            Save();
        }
    }
}
