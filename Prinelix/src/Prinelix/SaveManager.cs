using System;
using System.IO;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix
{
    // One save file in the data folder: every live IPersistentSaveable under its type name, and the
    // local player under "Player".
    public static class SaveManager
    {
        private static string SaveFilePath => Path.Combine(Application.dataPath, "Saves", "Save.json");

        public static void Save(Action onSaved)
        {
            var data = new JObject();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                JObject saveableData = behaviour is IPersistentSaveable saveable ? SavingUtilities.Save(saveable) : null;
                if (saveableData != null)
                {
                    data.AddField(behaviour.GetType().Name, saveableData);
                }
            }
            if (PlayerRegistry.LocalPlayer != null)
            {
                data.AddField(LegacyUtilities.PLAYER_FIELD, SavingUtilities.Save(PlayerRegistry.LocalPlayer));
            }

            // Written beside the old file first, so a failed write never leaves half a save.
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFilePath));
            File.WriteAllText(SaveFilePath + ".tmp", data.ToString());
            File.Move(SaveFilePath + ".tmp", SaveFilePath, true);

            onSaved?.Invoke();
        }

        // Null when there is no save or it can't be read.
        public static JObject LoadSaveFile()
        {
            if (!File.Exists(SaveFilePath))
            {
                return null;
            }
            try
            {
                return new JObject(File.ReadAllText(SaveFilePath));
            }
            catch (Exception e)
            {
                Debug.LogError("SaveManager::LoadSaveFile:: Error reading the save file.\n" + e);
                return null;
            }
        }
    }
}
