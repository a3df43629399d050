/*
 * Accepts y strictly between the settings' minimum and maximum world heights; either bound itself
 * is rejected.
 */
using UnityEngine;

namespace Prinelix
{
    public class WorldHeightWithinRange : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            return placement.Position.y > settings.MinimumWorldHeight && placement.Position.y < settings.MaximumWorldHeight;
        }
    }
}
