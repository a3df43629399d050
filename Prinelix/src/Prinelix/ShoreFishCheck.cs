/*
 * Accepts a placement only where the terrain's world-space height there is above 0.5; with no
 * active terrain it rejects.
 */
using UnityEngine;

namespace Prinelix
{
    public class ShoreFishCheck : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            var terrain = UnityEngine.Terrain.activeTerrain;
            if (terrain == null)
                return false;

            float terrainHeight = terrain.SampleHeight(placement.Position) + terrain.transform.position.y;
            return terrainHeight > 0.5F;
        }
    }
}
