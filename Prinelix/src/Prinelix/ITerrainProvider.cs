namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy interface for managing the terrain.
    /// </summary>
    public interface ITerrainProvider
    {
        /// <summary>
        /// Terrain height and surface normal at a world position.
        /// </summary>
        float GetHeight(Vector3 worldPosition);
        Vector3 GetNormal(Vector3 worldPosition);
    }
}
