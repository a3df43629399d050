/*
 * Accepts a placement only when y is below ocean level minus the largest wave displacement; e.g.
 * level 0, displacement 3 needs y under -3. Without an ocean it accepts.
 */
using UnityEngine;

namespace Prinelix
{
    public class WorldHeightIsBelowOceanRange : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            if (Ceto.Ocean.Instance == null)
            {
                return true;
            }

            var maxDisplacement = Ceto.Ocean.Instance.FindMaxDisplacement(false);
            var minY = Ceto.Ocean.Instance.level - maxDisplacement;

            return minY > placement.Position.y;
        }
    }
}
