/*
 * Accepts a placement only when its y is strictly above the height StrandedWorld reports at that
 * position; with no world instance it accepts.
 */
using UnityEngine;

namespace Prinelix
{
    public class TerrainIsBelowPlacementHeight : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            if (Singleton<StrandedWorld>.Instance == null)
            {
                return true;
            }

            var groundHeight = Singleton<StrandedWorld>.Instance.GetHeight(placement.Position);
            return placement.Position.y > groundHeight;
        }
    }
}
