// Engine stand-in (UnityEngine): the physics world behind Physics: the registry of colliders, rigidbodies and
// terrains (from core's component hooks), queries, the fixed step that moves rigidbodies simply (gravity, forces,
// drag, friction, pushed out of solid colliders and terrain, no solver) and the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void PhysicsComponentAdded(Component c) => PhysicsWorld.Added(c);
        static partial void PhysicsComponentRemoved(Component c) => PhysicsWorld.Removed(c);
        static partial void PhysicsObjectActivated(GameObject go) => PhysicsWorld.Activated(go);
        static partial void PhysicsFixedStep(float dt) => PhysicsWorld.Step(dt);
        static partial void PhysicsReset() => PhysicsWorld.Reset();
    }

    internal static class PhysicsWorld
    {
        // A collider with its bounds and the transform state they were taken at (re-taken when it moves).
        struct Entry
        {
            public Collider C;
            public Bounds B;
            public Transform T, Root;
            public Vector3 P, RootP;
            public Quaternion Q, RootQ;
        }

        const float Cell = 16f;
        static readonly List<Collider> s_all = new List<Collider>();
        static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        static readonly List<Terrain> s_terrains = new List<Terrain>();
        static readonly uint[] s_layerIgnore = new uint[32];
        // Broad phase: live entries by 16 m square cells in x and z, the moving ones (rigidbody or controller) in their
        // own grid, re-indexed each step and frame with a margin; very large colliders are always tested.
        static readonly Dictionary<long, List<int>> s_grid = new Dictionary<long, List<int>>(), s_moving = new Dictionary<long, List<int>>();
        static readonly List<int> s_wide = new List<int>(), s_movers = new List<int>();
        static Entry[] s_live = new Entry[64];
        static int[] s_mark = new int[64];
        static int s_liveCount, s_activeCount, s_liveFrame = -1, s_nextPid, s_query;
        static float s_minX, s_minZ, s_maxX, s_maxZ;
        static bool s_dirty = true;
        static Dictionary<long, (Collider a, Collider b, bool trigger)> s_pairs = new Dictionary<long, (Collider, Collider, bool)>();

        internal static void Added(Component c)
        {
            if (c is Collider col)
            {
                col._pid = ++s_nextPid;
                col._ignored = null;
                s_all.Add(col);
            }
            else if (c is Rigidbody rb) { rb.WakeUp(); s_bodies.Add(rb); }
            else if (c is Terrain t) s_terrains.Add(t);
            s_dirty = true;
        }

        // Core marks c destroyed first; the lists drop destroyed entries when next used.
        internal static void Removed(Component c)
        {
            if (c is Collider) WakeAll();
            s_dirty = true;
        }

        // As the engine makes an activated object's colliders where it now is, one moved while inactive is indexed again.
        internal static void Activated(GameObject go)
        {
            if (go.GetComponentInChildren<Collider>() != null) s_dirty = true;
        }

        internal static void Reset()
        {
            s_all.Clear();
            s_bodies.Clear();
            s_terrains.Clear();
            Array.Clear(s_layerIgnore);
            s_pairs.Clear();
            s_grid.Clear();
            s_moving.Clear();
            s_wide.Clear();
            s_movers.Clear();
            s_liveCount = s_activeCount = 0;
            s_dirty = true;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        internal static void WakeAll()
        {
            foreach (var rb in s_bodies) rb.WakeUp();
        }

        internal static Terrain ActiveTerrain()
        {
            s_terrains.RemoveAll(t => t._destroyed);
            return s_terrains.Find(t => t.isActiveAndEnabled);
        }

        internal static void IgnoreLayers(int a, int b, bool ignore)
        {
            if (ignore) { s_layerIgnore[a & 31] |= 1u << (b & 31); s_layerIgnore[b & 31] |= 1u << (a & 31); }
            else { s_layerIgnore[a & 31] &= ~(1u << (b & 31)); s_layerIgnore[b & 31] &= ~(1u << (a & 31)); }
        }

        internal static bool Ignored(Collider a, Collider b) =>
            (s_layerIgnore[a.gameObject.layer & 31] & (1u << (b.gameObject.layer & 31))) != 0 || (a._ignored != null && a._ignored.Contains(b));

        static bool Moves(Collider c) => c is CharacterController || c.attachedRigidbody != null;
        static int CellOf(float v) => (int)Mathf.Floor(v / Cell);
        static long CellKey(int x, int z) => ((long)x << 32) | (uint)z;

        // Rebuilds the entries (inactive colliders too, so that activating one is seen at once) and the grid once a
        // frame or after a change; queries keep the live ones.
        static void Refresh()
        {
            int frame = Time.frameCount;
            if (!s_dirty && frame == s_liveFrame) return;
            s_dirty = false;
            s_liveFrame = frame;
            s_all.RemoveAll(c => c._destroyed);
            if (s_live.Length < s_all.Count) { s_live = new Entry[s_all.Count * 2]; s_mark = new int[s_all.Count * 2]; }
            int live = 0;
            s_liveCount = 0;
            foreach (var c in s_all)
            {
                if (c.Live) live++;
                if (!c.HasShape) continue;
                s_live[s_liveCount] = new Entry { C = c };
                Take(ref s_live[s_liveCount++]);
            }
            if (live < s_activeCount) WakeAll(); // something may have been holding a sleeping body up
            s_activeCount = live;
            foreach (var cell in s_grid.Values) cell.Clear();
            s_wide.Clear();
            s_movers.Clear();
            s_minX = s_minZ = float.MaxValue;
            s_maxX = s_maxZ = float.MinValue;
            for (int i = 0; i < s_liveCount; i++)
            {
                var b = s_live[i].B;
                int x0 = CellOf(b.min.x), x1 = CellOf(b.max.x), z0 = CellOf(b.min.z), z1 = CellOf(b.max.z);
                if (Moves(s_live[i].C)) s_movers.Add(i);
                else if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 1024) s_wide.Add(i);
                else Index(s_grid, i, b);
            }
            IndexMovers();
        }

        static void IndexMovers()
        {
            foreach (var cell in s_moving.Values) cell.Clear();
            foreach (int i in s_movers)
            {
                ref var e = ref s_live[i];
                if (e.C._destroyed) continue;
                if (Moved(e)) Take(ref e);
                var b = e.B;
                b.Expand(2f);
                Index(s_moving, i, b);
            }
        }

        static void Index(Dictionary<long, List<int>> grid, int i, Bounds b)
        {
            s_minX = Mathf.Min(s_minX, b.min.x); s_maxX = Mathf.Max(s_maxX, b.max.x);
            s_minZ = Mathf.Min(s_minZ, b.min.z); s_maxZ = Mathf.Max(s_maxZ, b.max.z);
            for (int x = CellOf(b.min.x); x <= CellOf(b.max.x); x++)
                for (int z = CellOf(b.min.z); z <= CellOf(b.max.z); z++)
                {
                    if (!grid.TryGetValue(CellKey(x, z), out var cell)) grid[CellKey(x, z)] = cell = new List<int>();
                    cell.Add(i);
                }
        }

        static bool Moved(in Entry e) => e.T._lp != e.P || e.T._lr != e.Q || e.Root._lp != e.RootP || e.Root._lr != e.RootQ;

        static void Take(ref Entry e)
        {
            e.T = e.C.transform;
            e.Root = e.T.root;
            e.P = e.T._lp; e.Q = e.T._lr; e.RootP = e.Root._lp; e.RootQ = e.Root._lr;
            e.B = e.C.GetShape().GetBounds();
            e.B.Expand(0.1f);
        }

        static void AddCell(List<int> idx, int x, int z)
        {
            if (s_grid.TryGetValue(CellKey(x, z), out var cell)) idx.AddRange(cell);
            if (s_moving.TryGetValue(CellKey(x, z), out cell)) idx.AddRange(cell);
        }

        // The candidates (plus the always-tested ones) that are live and whose bounds pass the test.
        static List<Collider> Filter(List<int> idx, Func<Bounds, bool> test)
        {
            var list = new List<Collider>();
            idx.AddRange(s_wide);
            s_query++;
            foreach (int i in idx)
            {
                if (s_mark[i] == s_query) continue;
                s_mark[i] = s_query;
                ref var e = ref s_live[i];
                if (e.C._destroyed) continue;
                if (Moved(e)) Take(ref e);
                if (test(e.B) && e.C.Live) list.Add(e.C);
            }
            return list;
        }

        internal static List<Collider> Near(Bounds b)
        {
            Refresh();
            var idx = new List<int>();
            int x0 = CellOf(b.min.x), x1 = CellOf(b.max.x), z0 = CellOf(b.min.z), z1 = CellOf(b.max.z);
            if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 4096)
                for (int i = 0; i < s_liveCount; i++) idx.Add(i);
            else
                for (int x = x0; x <= x1; x++)
                    for (int z = z0; z <= z1; z++) AddCell(idx, x, z);
            return Filter(idx, x => x.Intersects(b));
        }

        static bool Clip(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Mathf.Abs(d) < 1e-9f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Mathf.Max(t0, Mathf.Min(a, b));
            t1 = Mathf.Min(t1, Mathf.Max(a, b));
            return t0 <= t1;
        }

        // Candidates along a ray (thickened by r): walks the grid cells its x-z shadow crosses.
        static List<Collider> Along(Vector3 o, Vector3 d, float r, float max)
        {
            Refresh();
            var idx = new List<int>();
            float t0 = 0f, t1 = max;
            if (Clip(o.x, d.x, s_minX - r, s_maxX + r, ref t0, ref t1) && Clip(o.z, d.z, s_minZ - r, s_maxZ + r, ref t0, ref t1))
            {
                int k = r > 0f ? (int)(r / Cell) + 1 : 0;
                var p = o + d * t0;
                int x = CellOf(p.x), z = CellOf(p.z), sx = d.x > 0f ? 1 : -1, sz = d.z > 0f ? 1 : -1;
                bool flatX = Mathf.Abs(d.x) < 1e-9f, flatZ = Mathf.Abs(d.z) < 1e-9f;
                float tx = flatX ? float.PositiveInfinity : t0 + ((x + (sx > 0 ? 1 : 0)) * Cell - p.x) / d.x;
                float tz = flatZ ? float.PositiveInfinity : t0 + ((z + (sz > 0 ? 1 : 0)) * Cell - p.z) / d.z;
                float dx = flatX ? 0f : Cell / Mathf.Abs(d.x), dz = flatZ ? 0f : Cell / Mathf.Abs(d.z);
                for (int guard = 0; guard < 100000; guard++)
                {
                    for (int i = -k; i <= k; i++)
                        for (int j = -k; j <= k; j++) AddCell(idx, x + i, z + j);
                    if (Mathf.Min(tx, tz) > t1) break;
                    if (tx < tz) { x += sx; tx += dx; } else { z += sz; tz += dz; }
                }
            }
            var ray = new Ray(o, d);
            return Filter(idx, b => { b.Expand(2f * r); return b.IntersectRay(ray, out float t) && t <= max; });
        }

        // Solid colliders near area that self may run into, with their shapes.
        internal static List<(Collider, Shape)> Solids(Collider self, Bounds area)
        {
            var list = new List<(Collider, Shape)>();
            var body = self.attachedRigidbody;
            foreach (var c in Near(area))
                if (c != self && !c.isTrigger && (body == null || c.attachedRigidbody != body) && !Ignored(self, c))
                    list.Add((c, c.GetShape()));
            return list;
        }

        static bool Passes(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);

        // Every collider hit by a ray (r = 0) or sphere swept from o along dir within max.
        internal static List<RaycastHit> CastAll(Vector3 o, Vector3 dir, float r, float max, int mask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            float len = dir.magnitude;
            if (len < 1e-8f || max < 0f) return hits;
            var d = dir / len;
            foreach (var c in Along(o, d, r, max))
                if (Passes(c, mask, q) && c.GetShape().Cast(o, d, r, max, out float t, out var n))
                    hits.Add(new RaycastHit { point = o + d * t - n * r, normal = n, distance = t, collider = c });
            return hits;
        }

        internal static bool Cast(Vector3 o, Vector3 dir, float r, float max, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            bool any = false;
            foreach (var h in CastAll(o, dir, r, max, mask, q))
                if (!any || h.distance < hit.distance) { hit = h; any = true; }
            return any;
        }

        internal static List<Collider> Overlap(Vector3 p, float r, int mask, QueryTriggerInteraction q)
        {
            var s = Shape.Capsule(p, p, r);
            var area = s.GetBounds();
            return Near(area).FindAll(c => Passes(c, mask, q) && Shape.Overlap(s, c.GetShape(), 0f, out _, out float depth) && depth > 0f);
        }

        internal static void Step(float dt)
        {
            Refresh();
            var owned = new Dictionary<Rigidbody, List<Collider>>();
            foreach (int i in s_movers)
            {
                var c = s_live[i].C;
                var rb = c.isTrigger || !c.Live ? null : c.attachedRigidbody;
                if (rb == null) continue;
                if (!owned.TryGetValue(rb, out var cols)) owned[rb] = cols = new List<Collider>();
                cols.Add(c);
            }
            s_bodies.RemoveAll(rb => rb._destroyed);
            foreach (var rb in s_bodies.ToArray())
                if (rb && rb.gameObject.activeInHierarchy)
                    Integrate(rb, dt, owned.TryGetValue(rb, out var cols) ? cols : null);
            IndexMovers();
            Messages();
        }

        static void Integrate(Rigidbody rb, float dt, List<Collider> own)
        {
            if (rb.isKinematic || rb._asleep)
            {
                rb._accel = rb._deltaV = rb._angAccel = rb._deltaW = Vector3.zero;
                rb._impactVelocity = Vector3.zero;
                return;
            }
            var v = rb._velocity + rb._deltaV + (rb._accel + (rb.useGravity ? Physics.gravity : Vector3.zero)) * dt;
            var w = rb._angularVelocity + rb._deltaW + rb._angAccel * dt;
            rb._accel = rb._deltaV = rb._angAccel = rb._deltaW = Vector3.zero;
            v *= 1f / (1f + rb.drag * dt);
            w *= 1f / (1f + rb.angularDrag * dt);
            // The angular speed is capped at a fixed 7 radians per second here; Unity caps it at
            // the body's own maxAngularVelocity, which only defaults to 7.
            if (w.magnitude > 7f) w = w.normalized * 7f;
            var k = rb.constraints;
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            rb._impactVelocity = v;

            var t = rb.transform;
            var pos = t.position;
            var move = v * dt;
            var solids = new List<(Collider, Collider, Shape)>();
            if (own != null)
            {
                foreach (var c in own)
                {
                    var area = c.GetShape().GetBounds();
                    area.Encapsulate(new Bounds(area.center + move, area.size));
                    foreach (var (other, shape) in Solids(c, area)) solids.Add((c, other, shape));
                }
            }
            int steps = Mathf.Clamp(Mathf.CeilToInt(move.magnitude / 0.2f), 1, 16);
            for (int s = 0; s < steps; s++)
            {
                pos += v * (dt / steps);
                t.position = pos;
                foreach (var (mine, other, shape) in solids)
                {
                    if (!Shape.Overlap(mine.GetShape(), shape, 0f, out var n, out float depth) || depth < 1e-5f) continue;
                    float vn = Vector3.Dot(v, n), vt = (v - n * vn).magnitude, still = Friction(mine, other, true);
                    // Resting on a slope its static friction holds: lifted straight out, so it does not creep down.
                    bool held = n.y > 0f && Mathf.Sqrt(1f - n.y * n.y) <= still * n.y && vt <= still * -vn;
                    pos += held ? Vector3.up * (depth / n.y) : n * depth;
                    t.position = pos;
                    if (vn >= 0f) continue;
                    v -= n * vn;
                    float friction = Friction(mine, other, false) * -vn; // the dynamic friction slows a slide
                    v = held || vt <= friction ? Vector3.zero : v * (1f - friction / vt);
                    w *= 0.9f;
                }
            }
            if (w.sqrMagnitude > 1e-12f)
                t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
            rb._velocity = v;
            rb._angularVelocity = w;
            // Sleep comes from a fixed test: both squared speeds under 0.0025, that is both speeds
            // under 0.05, for more than 25 steps in a row. Unity instead compares the body's
            // mass-normalized kinetic energy with its sleepThreshold.
            if (v.sqrMagnitude < 0.0025f && w.sqrMagnitude < 0.0025f)
            {
                if (++rb._stillSteps > 25) { rb._asleep = true; rb._velocity = rb._angularVelocity = Vector3.zero; }
            }
            else rb._stillSteps = 0;
        }

        // The pair's static or dynamic friction: the average of their materials' (0.6 without one), the engine's default combine.
        static float Friction(Collider a, Collider b, bool still) => (Friction(a.sharedMaterial, still) + Friction(b.sharedMaterial, still)) * 0.5f;
        static float Friction(PhysicMaterial m, bool still) => m == null ? 0.6f : still ? m.staticFriction : m.dynamicFriction;

        static long Key(Collider a, Collider b) =>
            a._pid < b._pid ? ((long)a._pid << 32) | (uint)b._pid : ((long)b._pid << 32) | (uint)a._pid;

        // Pairs overlapping this step, compared with the last step's: trigger enter/stay/exit and collision enter/exit.
        static void Messages()
        {
            var now = new Dictionary<long, (Collider a, Collider b, bool trigger)>();
            foreach (var a in s_movers.ConvertAll(i => s_live[i].C))
            {
                if (!Moves(a) || !a.Live) continue;
                var sa = a.GetShape();
                var ra = a.attachedRigidbody;
                foreach (var b in Near(sa.GetBounds()))
                {
                    var rb = b.attachedRigidbody;
                    if (b == a || (ra != null && ra == rb) || (Moves(b) && b._pid < a._pid)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic) && !(rb != null && !rb.isKinematic)) continue;
                    if (Ignored(a, b) || !Shape.Overlap(sa, b.GetShape(), trigger ? 0f : 0.02f, out _, out _)) continue;
                    now[Key(a, b)] = (a, b, trigger);
                }
            }
            var sends = new List<(Collider, Collider, string)>();
            foreach (var kv in now)
            {
                var (a, b, trigger) = kv.Value;
                bool had = s_pairs.ContainsKey(kv.Key);
                // Collision pairs get only OnCollisionEnter and, below, OnCollisionExit in this
                // stub; Unity also sends OnCollisionStay on each step the pair keeps touching.
                if (trigger) sends.Add((a, b, had ? "OnTriggerStay" : "OnTriggerEnter"));
                else if (!had) sends.Add((a, b, "OnCollisionEnter"));
            }
            // As in the engine, a collider disabled, deactivated or destroyed inside a trigger sends no exit.
            foreach (var kv in s_pairs)
                if (!now.ContainsKey(kv.Key) && (!kv.Value.trigger || kv.Value.a.Live && kv.Value.b.Live)) sends.Add((kv.Value.a, kv.Value.b, kv.Value.trigger ? "OnTriggerExit" : "OnCollisionExit"));
            s_pairs = now;
            foreach (var (a, b, message) in sends)
            {
                Send(a, b, message);
                Send(b, a, message);
            }
        }

        // Sends to self's object and its rigidbody's object: the other collider, or a Collision for OnCollision*.
        static void Send(Collider self, Collider other, string message)
        {
            if (self._destroyed || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (message.StartsWith("OnCollision"))
            {
                var va = self.attachedRigidbody?._impactVelocity ?? Vector3.zero;
                var vb = other.attachedRigidbody?._impactVelocity ?? Vector3.zero;
                // Only the other collider and the relative velocity are filled in; Unity's
                // Collision also carries the contact points and the impulse.
                arg = new Collision { collider = other, relativeVelocity = va - vb };
            }
            self.gameObject.SendMessageInternal(message, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessageInternal(message, arg);
        }
    }
}
