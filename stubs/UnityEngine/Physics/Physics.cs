// Stand-in for Unity's UnityEngine.Physics (host engine, not rebuilt): plain shape queries and a simple step with contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        const float Inf = float.PositiveInfinity, Slop = 0.01f;
        static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

        static Physics()
        {
            EngineHost.OnReset += () =>
            {
                gravity = new Vector3(0f, -9.81f, 0f);
                queriesHitTriggers = true;
                pairs.Clear();
            };
        }

        // ---- queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, q).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, 0f, maxDistance, layerMask, q);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
        }

        /// <summary>
        /// Results come back sorted by distance here, while Unity's RaycastAll gives its hits in no
        /// set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, q).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask, q);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, q).Count > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            var s = new S { a = position, b = position, r = radius };
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 n;
                float d;
                if (Hits(c, layerMask, q) && Contact(s, Shape(c), out n, out d) && d >= 0f)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        static bool Hits(Collider c, int mask, QueryTriggerInteraction q)
        {
            return c.Live && ((1 << c.gameObject.layer) & mask) != 0
                && (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));
        }

        // Hits sorted by distance; a shape that holds the origin is not hit (as in Unity).
        static List<RaycastHit> Cast(Vector3 o, Vector3 d, float r, float max, int mask, QueryTriggerInteraction q)
        {
            var list = new List<RaycastHit>();
            float m = d.magnitude;
            if (m < 1e-9f)
            {
                return list;
            }
            d /= m;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float t;
                Vector3 n;
                if (Hits(c, mask, q) && RayShape(c, o, d, r, out t, out n) && t <= max)
                {
                    list.Add(new RaycastHit { point = o + d * t - n * r, normal = n, distance = t, collider = c });
                }
            }
            list.Sort((x, y) => x.distance.CompareTo(y.distance));
            return list;
        }

        static bool RayShape(Collider c, Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
        {
            t = -1f;
            n = Vector3.zero;
            var box = c as BoxCollider;
            if (box != null)
            {
                Transform tr = c.transform;
                Vector3 lo = tr.InverseTransformPoint(o), ld = tr.InverseTransformPoint(o + d) - lo, sc = tr.lossyScale;
                float t0 = float.NegativeInfinity, t1 = Inf, sg = 0f;
                int ax = 0;
                for (int i = 0; i < 3; i++)
                {
                    float h = Comp(box.size, i) * 0.5f + r / Math.Max(Math.Abs(Comp(sc, i)), 1e-6f);
                    float c0 = Comp(box.center, i), p = Comp(lo, i), v = Comp(ld, i);
                    if (Math.Abs(v) < 1e-9f)
                    {
                        if (p < c0 - h || p > c0 + h)
                        {
                            return false;
                        }
                        continue;
                    }
                    float a = (c0 - h - p) / v, b = (c0 + h - p) / v;
                    if (a > b)
                    {
                        float x = a;
                        a = b;
                        b = x;
                    }
                    if (a > t0)
                    {
                        t0 = a;
                        ax = i;
                        sg = v > 0f ? -1f : 1f;
                    }
                    t1 = Math.Min(t1, b);
                }
                if (t0 < 0f || t0 > t1)
                {
                    return false;
                }
                t = t0;
                n = (tr.rotation * Axis(ax, sg)).normalized;
                return true;
            }
            Vector3 sa, sb;
            float rr;
            c.Seg(out sa, out sb, out rr);
            rr += r;
            Vector3 ba = sb - sa, oa = o - sa;
            if ((o - OnSeg(o, sa, sb)).magnitude < rr)
            {
                return false;
            }
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard, qb = baba * Vector3.Dot(d, oa) - baoa * bard, qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - rr * rr * baba;
            float hh = qb * qb - qa * qc;
            if (baba > 1e-9f && qa > 1e-9f && hh >= 0f)
            {
                float tt = (-qb - (float)Math.Sqrt(hh)) / qa, y = baoa + tt * bard;
                if (y > 0f && y < baba && tt >= 0f)
                {
                    t = tt;
                }
            }
            foreach (Vector3 e in new[] { sa, sb })
            {
                Vector3 oc = o - e;
                float b2 = Vector3.Dot(d, oc), h2 = b2 * b2 - Vector3.Dot(oc, oc) + rr * rr;
                float tt = h2 >= 0f ? -b2 - (float)Math.Sqrt(h2) : -1f;
                if (tt >= 0f && (t < 0f || tt < t))
                {
                    t = tt;
                }
            }
            if (t < 0f)
            {
                return false;
            }
            Vector3 hp = o + d * t;
            n = (hp - OnSeg(hp, sa, sb)).normalized;
            return true;
        }

        // ---- simulation ----

        class Pair
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 rel;
        }

        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body && body.gameObject.activeInHierarchy)
                {
                    body.Step(step);
                }
            }
            var cs = new List<Collider>();
            var rbs = new List<Rigidbody>();
            var sh = new List<S>();
            var lo = new List<Vector3>();
            var hi = new List<Vector3>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live)
                {
                    Vector3 l, h;
                    c.Aabb(out l, out h);
                    cs.Add(c);
                    rbs.Add(c.attachedRigidbody);
                    sh.Add(Shape(c));
                    lo.Add(l);
                    hi.Add(h);
                }
            }
            var now = new Dictionary<long, Pair>();
            for (int i = 0; i < cs.Count; i++)
            {
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    Collider a = cs[i], b = cs[j];
                    bool trig = a.isTrigger || b.isTrigger;
                    // Unity: a pair needs a body; parts of one body never touch. Solids need a dynamic body;
                    // here parts of one root (a character and its ragdoll bones, what a layer matrix would keep apart) don't collide.
                    if (ReferenceEquals(ra, rb) || (!trig && (Inv(ra) + Inv(rb) == 0f || a.transform.root == b.transform.root)))
                    {
                        continue;
                    }
                    if (lo[i].x > hi[j].x + Slop || lo[j].x > hi[i].x + Slop || lo[i].y > hi[j].y + Slop || lo[j].y > hi[i].y + Slop
                        || lo[i].z > hi[j].z + Slop || lo[j].z > hi[i].z + Slop)
                    {
                        continue;
                    }
                    Vector3 n;
                    float depth;
                    if (!Contact(sh[i], sh[j], out n, out depth))
                    {
                        continue;
                    }
                    var p = new Pair { a = a, b = b, trigger = trig, rel = Vel(rb) - Vel(ra) };
                    now[Key(a, b)] = p;
                    if (!trig)
                    {
                        Resolve(ra, rb, n, depth);
                    }
                }
            }
            var old = pairs;
            pairs = now;
            foreach (var kv in now)
            {
                Send(kv.Value, old.ContainsKey(kv.Key) ? "Stay" : "Enter");
            }
            foreach (var kv in old)
            {
                if (!now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live)
                {
                    Send(kv.Value, "Exit");
                }
            }
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) ^ (uint)y : ((long)y << 32) ^ (uint)x;
        }

        static float Inv(Rigidbody r)
        {
            return r != null && !r.isKinematic ? 1f / Math.Max(r.mass, 1e-6f) : 0f;
        }

        static Vector3 Vel(Rigidbody r)
        {
            return Inv(r) > 0f ? r.velocity : Vector3.zero;
        }

        // Push dynamic bodies apart along n (from b to a) by mass and cancel their approach speed.
        static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            float ia = Inv(ra), ib = Inv(rb), s = ia + ib;
            float vn = Vector3.Dot(Vel(ra) - Vel(rb), n), jn = vn < 0f ? -vn / s : 0f;
            if (ia > 0f)
            {
                ra.transform.position += n * (Math.Max(depth, 0f) * ia / s);
                ra.velocity += n * (jn * ia);
            }
            if (ib > 0f)
            {
                rb.transform.position -= n * (Math.Max(depth, 0f) * ib / s);
                rb.velocity -= n * (jn * ib);
            }
        }

        static void Send(Pair p, string phase)
        {
            Send(p.a, p.b, p, phase, 1f);
            Send(p.b, p.a, p, phase, -1f);
        }

        // Unity sends to the collider's object and to its body's object when that is another one.
        static void Send(Collider self, Collider other, Pair p, string phase, float sign)
        {
            if (!self || !other)
            {
                return;
            }
            object arg = p.trigger ? other : (object)new Collision { collider = other, relativeVelocity = p.rel * sign };
            string msg = (p.trigger ? "OnTrigger" : "OnCollision") + phase;
            GameObject g = self.gameObject;
            g.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = self.attachedRigidbody;
            if (r && r.gameObject != g)
            {
                r.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- shapes ----

        struct S
        {
            public BoxCollider box;
            public Vector3 a, b;
            public float r;
        }

        static S Shape(Collider c)
        {
            var s = new S { box = c as BoxCollider };
            if (s.box == null)
            {
                c.Seg(out s.a, out s.b, out s.r);
            }
            return s;
        }

        // n points from y to x; true when depth >= -Slop (touching).
        static bool Contact(S x, S y, out Vector3 n, out float depth)
        {
            if (x.box != null && y.box != null)
            {
                Vector3 al, ah, bl, bh;
                // Two boxes are compared only through the bounds Aabb gives, along the world axes,
                // so the normal is always a world axis; Unity tests boxes at their own rotation.
                x.box.Aabb(out al, out ah);
                y.box.Aabb(out bl, out bh);
                depth = Inf;
                n = Vector3.up;
                for (int i = 0; i < 3; i++)
                {
                    float up = Comp(bh, i) - Comp(al, i), dn = Comp(ah, i) - Comp(bl, i);
                    if (up < depth)
                    {
                        depth = up;
                        n = Axis(i, 1f);
                    }
                    if (dn < depth)
                    {
                        depth = dn;
                        n = Axis(i, -1f);
                    }
                }
            }
            else if (y.box != null)
            {
                SegBox(x.a, x.b, x.r, y.box, out n, out depth);
            }
            else if (x.box != null)
            {
                SegBox(y.a, y.b, y.r, x.box, out n, out depth);
                n = -n;
            }
            else
            {
                Vector3 c1, c2;
                SegSeg(x.a, x.b, y.a, y.b, out c1, out c2);
                Vector3 dv = c1 - c2;
                float d = dv.magnitude;
                n = d > 1e-6f ? dv / d : Vector3.up;
                depth = x.r + y.r - d;
            }
            return depth >= -Slop;
        }

        // Swept sphere against a box, sampled along the segment; n points from the box to the segment.
        static void SegBox(Vector3 a, Vector3 b, float r, BoxCollider bx, out Vector3 n, out float depth)
        {
            Transform tr = bx.transform;
            Vector3 h = bx.size * 0.5f, sc = tr.lossyScale;
            int k = Math.Min(16, 1 + (int)((b - a).magnitude / Math.Max(r, 0.05f)));
            depth = float.NegativeInfinity;
            n = Vector3.up;
            for (int i = 0; i <= k; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, (float)i / k), l = tr.InverseTransformPoint(p) - bx.center;
                Vector3 w = tr.TransformPoint(bx.center + new Vector3(Clamp(l.x, h.x), Clamp(l.y, h.y), Clamp(l.z, h.z))), dv = p - w, nn = Vector3.up;
                float dist = dv.magnitude, dep = r - dist;
                if (dist > 1e-6f)
                {
                    nn = dv / dist;
                }
                else
                {
                    float best = Inf;
                    for (int j = 0; j < 3; j++)
                    {
                        float s = Math.Abs(Comp(sc, j)), lj = Comp(l, j), hj = Comp(h, j);
                        if ((hj - lj) * s < best)
                        {
                            best = (hj - lj) * s;
                            nn = tr.rotation * Axis(j, 1f);
                        }
                        if ((lj + hj) * s < best)
                        {
                            best = (lj + hj) * s;
                            nn = tr.rotation * Axis(j, -1f);
                        }
                    }
                    dep = r + best;
                }
                if (dep > depth)
                {
                    depth = dep;
                    n = nn.normalized;
                }
            }
        }

        // Closest points of segments p1-q1 and p2-q2 (Ericson).
        static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), c = Vector3.Dot(d1, r), s = 0f, t = 0f;
            if (a < 1e-9f)
            {
                t = e < 1e-9f ? 0f : Clamp01(f / e);
            }
            else if (e < 1e-9f)
            {
                s = Clamp01(-c / a);
            }
            else
            {
                float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                s = den > 1e-9f ? Clamp01((b * f - c * e) / den) : 0f;
                t = (b * s + f) / e;
                if (t < 0f)
                {
                    t = 0f;
                    s = Clamp01(-c / a);
                }
                else if (t > 1f)
                {
                    t = 1f;
                    s = Clamp01((b - c) / a);
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        static Vector3 OnSeg(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 c1, c2;
            SegSeg(p, p, a, b, out c1, out c2);
            return c2;
        }

        static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
        static float Clamp(float v, float h) { return v < -h ? -h : v > h ? h : v; }
        internal static float Comp(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        internal static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f); }
        internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
        internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    }
}
