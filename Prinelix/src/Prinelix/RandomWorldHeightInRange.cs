/*
 * Sets y to a random height between the settings' minimum and maximum world heights, given in
 * either order.
 */
using UnityEngine;

namespace Prinelix
{
    public class RandomWorldHeightInRange : PlacementModifier
    {
        public override void ModifyPlacement(ref Placement placement, IPlacementSettings settings)
        {
            // e.g. min 5, max -3: span 8 from base -3; uses UnityEngine.Random, not the per-cell
            // seed.
            var randomHeight = UnityEngine.Random.value * Mathf.Abs(settings.MinimumWorldHeight - settings.MaximumWorldHeight);
            placement.Position.y = Mathf.Min(settings.MinimumWorldHeight, settings.MaximumWorldHeight) + randomHeight;
        }
    }
}
