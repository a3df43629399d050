/*
 * Accepts a placement when the ocean's wave height at its x,z is above the terrain surface plus
 * settings.Size.y, leaving room under water; with no active terrain or ocean it accepts.
 */
using UnityEngine;

namespace Prinelix
{
    public class FlockFishCheck : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            var terrain = UnityEngine.Terrain.activeTerrain;
            if (terrain == null)
                return true;

            if (Ceto.Ocean.Instance == null)
                return true;

            float wavesHeight = Ceto.Ocean.Instance.QueryWaves(placement.Position.x, placement.Position.z);
            float terrainHeight = terrain.SampleHeight(placement.Position) + terrain.transform.position.y;

            return wavesHeight > (terrainHeight + settings.Size.y);
        }
    }
}
