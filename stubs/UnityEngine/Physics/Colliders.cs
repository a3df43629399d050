// Engine stand-in (UnityEngine): Collider and the box, sphere, capsule and terrain colliders, and PhysicMaterial (its friction).
// Each collider gives its world shape from its transform; PhysicsWorld keeps the registry.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider
    {
        internal int _pid;
        internal HashSet<Collider> _ignored;
        bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled && !value) PhysicsWorld.WakeAll();
                _enabled = value;
            }
        }

        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        // The nearest Rigidbody on this object or a parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = _go != null ? transform : null; t != null; t = t._parent)
                    foreach (var c in t._go._components)
                        if (c is Rigidbody rb && !rb._destroyed) return rb;
                return null;
            }
        }

        public Bounds bounds => Live ? GetShape().GetBounds() : default;

        internal bool Live => !_destroyed && _enabled && _go != null && _go.activeInHierarchy && HasShape;
        internal virtual bool HasShape => true;
        internal virtual Shape GetShape() => Shape.Capsule(transform.position, transform.position, 0f);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape GetShape()
        {
            var t = transform;
            return Shape.Box(t.TransformPoint(center), t.rotation, Vector3.Scale(size * 0.5f, Shape.Abs(t.lossyScale)));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            var t = transform;
            var s = Shape.Abs(t.lossyScale);
            var c = t.TransformPoint(center);
            return Shape.Capsule(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape GetShape()
        {
            var t = transform;
            var s = Shape.Abs(t.lossyScale);
            float along = s[direction], across = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 1 ? Mathf.Max(s.x, s.z) : Mathf.Max(s.x, s.y);
            float r = radius * across, half = Mathf.Max(height * along * 0.5f - r, 0f);
            var c = t.TransformPoint(center);
            var axis = t.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            return Shape.Capsule(c + axis * half, c - axis * half, r);
        }
    }

    // The heightfield of its own terrainData, or of the Terrain beside it; placed at the transform's position.
    public class TerrainCollider : Collider
    {
        TerrainData _data;

        /// <summary>
        /// With none set, this falls back to the Terrain on the same object; in Unity the collider
        /// uses only the data assigned to it.
        /// </summary>
        public TerrainData terrainData
        {
            get
            {
                if (_data != null) return _data;
                var terrain = GetComponent<Terrain>();
                return terrain != null ? terrain.terrainData : null;
            }
            set => _data = value;
        }

        internal override bool HasShape => terrainData != null;
        internal override Shape GetShape() => Shape.Heightfield(transform.position, terrainData);
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }
}
