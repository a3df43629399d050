using System;

namespace Prinelix.Serialization
{
    // A catalogue entry: equal when both the id and the prefab are the same.
    [Serializable]
    public struct PrefabReference
    {
        public string PrefabId;
        public SaveablePrefab Prefab;

        public PrefabReference(string prefabId, SaveablePrefab prefab)
        {
            PrefabId = prefabId;
            Prefab = prefab;
        }
    }
}
