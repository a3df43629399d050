/*
 * A projectile tagged with a FishSize; Bob changes its velocity directly, ignoring its mass.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interacting_FISHING_BOBBER : ProjectileObject
    {
        public FishSize BobberSize;

        public void Bob(Vector3 force)
        {
            rigidbody.AddForce(force,ForceMode.VelocityChange);
        }
    }
}
