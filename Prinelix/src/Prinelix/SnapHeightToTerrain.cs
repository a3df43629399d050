/*
 * Sets y to the active terrain's world-space surface height at the placement's x,z; without a
 * terrain it changes nothing.
 */
using UnityEngine;

namespace Prinelix
{
    public class SnapHeightToTerrain : PlacementModifier
    {
        public override void ModifyPlacement(ref Placement placement, IPlacementSettings settings)
        {
            var terrain = UnityEngine.Terrain.activeTerrain;
            if (terrain == null)
                return;
            
            placement.Position.y = terrain.SampleHeight(placement.Position) + terrain.transform.position.y;
        }
    }
}
