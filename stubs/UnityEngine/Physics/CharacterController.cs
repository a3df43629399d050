// Engine stand-in (UnityEngine): CharacterController (an upright capsule that Move slides against solid colliders
// and terrain), CollisionFlags and ControllerColliderHit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public float slopeLimit { get; set; } = 45f;
        /// <summary>
        /// stepOffset and skinWidth are only held: Move never reads them, while Unity uses them for
        /// climbing steps and contact spacing.
        /// </summary>
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public Vector3 velocity { get; private set; }

        internal override Shape GetShape() => ShapeAt(transform.position);

        /// <summary>
        /// Ignores the transform's scale, unlike Unity, which scales the capsule with it.
        /// </summary>
        Shape ShapeAt(Vector3 pos)
        {
            var c = pos + center;
            var h = Vector3.up * Mathf.Max(height * 0.5f - radius, 0f);
            return Shape.Capsule(c + h, c - h, radius);
        }

        // Moves in steps of under half the radius and pushes out of what it meets: straight up off walkable
        // ground (normal within slopeLimit), along the contact normal otherwise. Sends OnControllerColliderHit.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live) return CollisionFlags.None;
            var start = transform.position;
            var pos = start;
            var flags = CollisionFlags.None;
            var area = ShapeAt(start).GetBounds();
            area.Encapsulate(ShapeAt(start + motion).GetBounds());
            var near = PhysicsWorld.Solids(this, area);
            float walk = Mathf.Max(Mathf.Cos(slopeLimit * Mathf.Deg2Rad), 0.1f);
            var hits = new List<ControllerColliderHit>();
            int steps = Mathf.Clamp(Mathf.CeilToInt(motion.magnitude / Mathf.Max(radius * 0.5f, 0.01f)), 1, 64);
            for (int s = 0; s < steps; s++)
            {
                pos += motion / steps;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (var (other, shape) in near)
                    {
                        if (!Shape.Overlap(ShapeAt(pos), shape, 0f, out var n, out float depth) || depth < 1e-5f) continue;
                        pushed = true;
                        pos += n.y >= walk ? Vector3.up * (depth / n.y) : n * depth;
                        flags |= n.y > 0.05f ? CollisionFlags.Below : n.y < -0.05f ? CollisionFlags.Above : CollisionFlags.Sides;
                        if (!hits.Exists(h => h.collider == other)) hits.Add(new ControllerColliderHit { collider = other, normal = n });
                    }
                    if (!pushed) break;
                }
            }
            transform.position = pos;
            velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
            foreach (var h in hits)
                if (Live) _go.SendMessageInternal("OnControllerColliderHit", h);
            return flags;
        }
    }
}
