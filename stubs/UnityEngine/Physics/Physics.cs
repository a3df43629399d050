// Engine stand-in (UnityEngine): Physics (gravity, ray and sphere casts, overlaps, ignore rules), RaycastHit and
// QueryTriggerInteraction. Queries test every enabled collider on an active object; triggers are hit unless ignored.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                var body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        const float Inf = float.PositiveInfinity;
        /// <summary>
        /// UseGlobal always lets queries hit triggers in this stub; Unity follows
        /// Physics.queriesHitTriggers, which is true unless changed.
        /// </summary>
        const QueryTriggerInteraction Global = QueryTriggerInteraction.UseGlobal;

        static Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);

        public static Vector3 gravity { get => s_gravity; set { s_gravity = value; PhysicsWorld.WakeAll(); } }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out _);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Overlap(position, radius, layerMask, queryTriggerInteraction).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = Global) =>
            PhysicsWorld.Overlap(position, radius, layerMask, queryTriggerInteraction).Count > 0;

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore)
            {
                (collider1._ignored ??= new System.Collections.Generic.HashSet<Collider>()).Add(collider2);
                (collider2._ignored ??= new System.Collections.Generic.HashSet<Collider>()).Add(collider1);
            }
            else
            {
                collider1._ignored?.Remove(collider2);
                collider2._ignored?.Remove(collider1);
            }
        }

        /// <summary>
        /// The world takes layers modulo 32 without complaint, where Unity reports an error for a
        /// layer outside 0 to 31.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => PhysicsWorld.IgnoreLayers(layer1, layer2, ignore);
    }
}
