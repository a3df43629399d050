using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prinelix.Serialization
{
    // The saveable prefabs the game creates by id. The catalogue ships as a bundle in the engine's
    // plain asset format (Resources/prefabs in the data folder); each asset's SaveablePrefab carries
    // its PrefabId. Others may add entries to PrefabReferences.
    public static class Prefabs
    {
        private const string CATALOGUE_PATH = "Resources/prefabs";

        private static AssetBundle _catalogue;

        public static List<PrefabReference> PrefabReferences { get; } = new List<PrefabReference>();

        // Runs once; a catalogue unloaded by an engine reset is read again.
        public static void Initialize()
        {
            if (_catalogue != null)
            {
                return;
            }
            PrefabReferences.RemoveAll(reference => reference.Prefab == null);
            string path = Path.Combine(Application.dataPath, CATALOGUE_PATH);
            _catalogue = File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
            if (_catalogue == null)
            {
                Debug.LogError("Prefabs::Initialize:: No prefab catalogue at [" + path + "].");
                return;
            }
            foreach (GameObject asset in _catalogue.LoadAllAssets<GameObject>())
            {
                PrefabProcessor.Process(asset);
                SaveablePrefab prefab = asset.GetComponent<SaveablePrefab>();
                if (prefab != null && !string.IsNullOrEmpty(prefab.PrefabId))
                {
                    PrefabReferences.Add(new PrefabReference(prefab.PrefabId, prefab));
                }
            }
        }

        public static SaveablePrefab GetPrefab(string prefabId)
        {
            Initialize();
            foreach (PrefabReference reference in PrefabReferences)
            {
                if (reference.PrefabId == prefabId && reference.Prefab != null)
                {
                    return reference.Prefab;
                }
            }
            return null;
        }

        // The new object keeps the prefab's name (no "(Clone)"), as saved object names are read back.
        public static SaveablePrefab CreatePrefabFromId(string prefabId)
        {
            SaveablePrefab prefab = GetPrefab(prefabId);
            if (prefab == null)
            {
                Debug.LogError("Prefabs::CreatePrefabFromId:: No prefab with id [" + prefabId + "].");
                return null;
            }
            SaveablePrefab instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            return instance;
        }
    }
}
