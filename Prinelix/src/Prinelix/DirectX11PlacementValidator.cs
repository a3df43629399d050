/*
 * Accepts any placement exactly when SystemSpecs reports DirectX 11 support, ignoring position and
 * settings.
 */
using UnityEngine;

namespace Prinelix
{
    public class DirectX11PlacementValidator : PlacementValidator
    {
        public override bool ValidatePlacement(Placement placement, IPlacementSettings settings)
        {
            return SystemSpecs.CheckDirectX11Support();
        }
    }
}
