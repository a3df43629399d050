/*
 * Base asset type for checks that accept or reject a placement by returning a bool.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix
{
    public abstract class PlacementValidator : SerializedScriptableObject
    {
        public abstract bool ValidatePlacement(Placement placement, IPlacementSettings settings);
    }
}
