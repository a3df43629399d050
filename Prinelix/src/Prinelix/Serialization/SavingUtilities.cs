using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prinelix.Serialization
{
    public static class SavingUtilities
    {
        private const string PREFAB_FIELD = "prefab";

        // A failing Save is logged and gives null, so one broken object doesn't stop a whole save.
        public static JObject Save(ISaveable saveable)
        {
            if (saveable.IsNullOrDestroyed())
            {
                return null;
            }
            try
            {
                return saveable.Save();
            }
            catch (Exception e)
            {
                Debug.LogError("SavingUtilities::Save:: Error saving [" + saveable.GetType().Name + "].\n" + e);
                return null;
            }
        }

        // False when there is nothing to load or the object's Load throws; the caller decides what
        // to do with the object then.
        public static bool Load(ISaveable saveable, JObject data)
        {
            if (saveable.IsNullOrDestroyed() || data == null || data.IsNull())
            {
                return false;
            }
            try
            {
                saveable.Load(data);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("SavingUtilities::Load:: Error loading [" + saveable.GetType().Name + "].\n" + e);
                return false;
            }
        }

        // Only live, active objects are searched.
        public static T FindObjectByReferenceIdOfType<T>(string referenceId) where T : Component
        {
            if (string.IsNullOrEmpty(referenceId))
            {
                return null;
            }
            foreach (T candidate in Object.FindObjectsOfType<T>())
            {
                if (candidate is ISaveableReference reference && reference.ReferenceId == referenceId)
                {
                    return candidate;
                }
            }
            return null;
        }

        // The object's own data plus its prefab id, enough to recreate it with LoadPrefabFromJData.
        // Null for parts of a prefab that have no id of their own (their owner saves them).
        public static JObject SavePrefabToJObject(this ISaveablePrefab prefab)
        {
            if (prefab.IsNullOrDestroyed() || string.IsNullOrEmpty(prefab.PrefabId))
            {
                return null;
            }
            JObject data = Save(prefab);
            data?.AddField(PREFAB_FIELD, prefab.PrefabId);
            return data;
        }

        // Null when the data names no known prefab or the new object fails to load (it is destroyed).
        public static SaveablePrefab LoadPrefabFromJData(JObject data)
        {
            JObject prefabId = data?.GetField(PREFAB_FIELD);
            if (!prefabId)
            {
                return null;
            }
            SaveablePrefab prefab = Prefabs.CreatePrefabFromId(prefabId.GetValue<string>());
            if (prefab != null && !Load(prefab, data))
            {
                BravaNia.Destroy(prefab.gameObject);
                return null;
            }
            return prefab;
        }
    }
}
