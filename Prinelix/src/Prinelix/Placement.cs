/*
 * Value type pairing a world position and rotation; modifiers change it by ref, validators read a
 * copy.
 */
using UnityEngine;

namespace Prinelix
{
    public struct Placement
    {
        public Vector3 Position;
        public Quaternion Rotation;

        public Placement(Vector3 position, Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }
    }
}
