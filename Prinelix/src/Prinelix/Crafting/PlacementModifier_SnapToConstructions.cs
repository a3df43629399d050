/*
 * Snaps the same way as SnapToLayer, except that when the player's ray hits a door's rigidbody
 * within the same mask and length, the placement is returned unchanged.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class PlacementModifier_SnapToConstructions : PlacementModifier_SnapToLayer
    {
        public override Placement Modify(Placement placement, PrinelixRay ray)
        {
            Construction_DOOR door = ray.BaseRay.GetComponentRaycast<Construction_DOOR>(ray.Length, Layermask,
                                            RaycastHitGetBody.Rigidbody);
            if (door != null)
            {
                return placement;
            }

            return base.Modify(placement, ray);
        }
    }
}
