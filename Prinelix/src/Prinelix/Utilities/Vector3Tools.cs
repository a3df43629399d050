/*
 * Measures distances between points using only the axes a mask keeps, such as ground distance with
 * height ignored.
 */
using UnityEngine;

namespace Prinelix.Utilities
{
    public static class Vector3Tools
    {
        // Axis masks: the components of a difference that count.
        public static readonly Vector3 xz = new Vector3(1f, 0f, 1f);

        public static float DistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis)
        {
            // Example: a (1,5,1) and b (4,0,5) with xz give (-3,5,-4) scaled to (-3,0,-4), so the
            // distance is 5.
            return Vector3.Scale(a - b, axis).magnitude;
        }

        public static float SqrDistanceOnAxis(this Vector3 a, Vector3 b, Vector3 axis)
        {
            return Vector3.Scale(a - b, axis).sqrMagnitude;
        }
    }
}
