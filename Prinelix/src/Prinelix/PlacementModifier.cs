/*
 * Base asset type for steps that change a placement in place through ref.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Prinelix
{
    public abstract class PlacementModifier : SerializedScriptableObject
    {
        public abstract void ModifyPlacement(ref Placement placement, IPlacementSettings settings);
    }
}
