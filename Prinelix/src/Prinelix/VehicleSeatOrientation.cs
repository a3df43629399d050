using UnityEngine;

namespace Prinelix
{
    // Where a seated player sits on a vehicle, in world space.
    public struct VehicleSeatOrientation
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
