/*
 * Placement modifiers each take a position and rotation plus the player's ray and return the
 * adjusted placement; the base returns it unchanged.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Placement
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }

    public class PlacementModifier : MonoBehaviour
    {
        public virtual Placement Modify(Placement placement, PrinelixRay ray)
        {
            return placement;
        }
    }
}
