using UnityEngine;

namespace Prinelix.Terrain
{
    // A prefab a zone's generator placed, to be created at that pose.
    public class GeneratedObject
    {
        public GameObject Prefab;
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
