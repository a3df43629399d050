/*
 * Sets the placement height to 0.1 above the terrain found by casting down from 128 units above
 * it. A placement at y 3 over terrain at 5 becomes 5.1; lowering works the same way, and with no
 * terrain hit the placement is unchanged.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_LimitHeightToTerrain : PlacementModifier
    {
        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            RaycastHit hit;
            if (Physics.Raycast(placement.Position + Vector3.up * 128f, Vector3.down, out hit, float.PositiveInfinity, 1 << Layers.TERRAIN))
            {
                Vector3 position = placement.Position;
                position.y = hit.point.y + 0.1f;
                placement.Position = position;
            }
            return placement;
        }
    }
}
