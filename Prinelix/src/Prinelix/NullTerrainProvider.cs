/*
 * Terrain provider whose queries do no sampling: each call logs an error, heights come back as 0,
 * and normals come back as a zero vector rather than a unit one.
 */
using UnityEngine;

namespace Prinelix
{
    public class NullTerrainProvider : NullObject<NullTerrainProvider>, ITerrainProvider
    {
        public float GetHeight(Vector3 worldPosition)
        {
            Debug.LogError($"{nameof(NullTerrainProvider)}::{nameof(GetHeight)}:: Not implemented.");
            return 0f;
        }

        public Vector3 GetNormal(Vector3 worldPosition)
        {
            Debug.LogError($"{nameof(NullTerrainProvider)}::{nameof(GetNormal)}:: Not implemented.");
            return Vector3.zero;
        }
    }
}
