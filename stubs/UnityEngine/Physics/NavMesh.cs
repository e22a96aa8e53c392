// Stand-in for Unity's navigation, UnityEngine.AI (host engine, not rebuilt): flat rectangles the scene registers, straight paths.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { LowQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public partial struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public partial class NavMeshPath
    {
        internal Vector3[] pts = new Vector3[0];
        public Vector3[] corners { get { return (Vector3[])pts.Clone(); } }
    }

    public static partial class NavMesh
    {
        public const int AllAreas = -1;
        const float Reach = 2f;

        struct Area
        {
            public Vector3 min, max;
            public int area;
        }

        static readonly List<Area> areas = new List<Area>();

        static NavMesh()
        {
            EngineHost.OnReset += areas.Clear;
        }

        // Host API: a flat walkable rectangle at min.y over the x/z range, as a baked mesh would hold.
        public static void AddArea(Vector3 min, Vector3 max, int area)
        {
            areas.Add(new Area { min = new Vector3(Math.Min(min.x, max.x), min.y, Math.Min(min.z, max.z)), max = new Vector3(Math.Max(min.x, max.x), min.y, Math.Max(min.z, max.z)), area = area });
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            foreach (Area a in areas)
            {
                if ((areaMask & (1 << a.area)) == 0)
                {
                    continue;
                }
                Vector3 p = new Vector3(Clamp(sourcePosition.x, a.min.x, a.max.x), a.min.y, Clamp(sourcePosition.z, a.min.z, a.max.z));
                float d = (p - sourcePosition).magnitude;
                if (d <= maxDistance && (!hit.hit || d < hit.distance))
                {
                    hit = new NavMeshHit { position = p, distance = d, mask = 1 << a.area, hit = true };
                }
            }
            return hit.hit;
        }

        // Nearest point on the outline of the union of the masked areas; normal points into the area.
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            var own = areas.FindAll(a => (areaMask & (1 << a.area)) != 0);
            foreach (Area a in own)
            {
                for (int e = 0; e < 4; e++)
                {
                    // e 0/1: edge along x at min.z/max.z; e 2/3: edge along z at min.x/max.x
                    bool alongX = e < 2;
                    float at = e == 0 ? a.min.z : e == 1 ? a.max.z : e == 2 ? a.min.x : a.max.x, outward = e % 2 == 0 ? -1f : 1f;
                    float probe = at + outward * 1e-3f;
                    var segs = new List<float[]> { alongX ? new[] { a.min.x, a.max.x } : new[] { a.min.z, a.max.z } };
                    foreach (Area o in own)
                    {
                        // parts of the edge with another area just outside are inside the union
                        if (probe <= (alongX ? o.min.z : o.min.x) || probe >= (alongX ? o.max.z : o.max.x))
                        {
                            continue;
                        }
                        float lo = alongX ? o.min.x : o.min.z, hi = alongX ? o.max.x : o.max.z;
                        var next = new List<float[]>();
                        foreach (float[] s in segs)
                        {
                            if (s[0] < lo)
                            {
                                next.Add(new[] { s[0], Math.Min(s[1], lo) });
                            }
                            if (s[1] > hi)
                            {
                                next.Add(new[] { Math.Max(s[0], hi), s[1] });
                            }
                        }
                        segs = next;
                    }
                    foreach (float[] s in segs)
                    {
                        float u = Clamp(alongX ? sourcePosition.x : sourcePosition.z, s[0], s[1]);
                        Vector3 p = alongX ? new Vector3(u, a.min.y, at) : new Vector3(at, a.min.y, u);
                        float d = (p - sourcePosition).magnitude;
                        if (!hit.hit || d < hit.distance)
                        {
                            Vector3 n = alongX ? new Vector3(0f, 0f, -outward) : new Vector3(-outward, 0f, 0f);
                            hit = new NavMeshHit { position = p, normal = n, distance = d, mask = 1 << a.area, hit = true };
                        }
                    }
                }
            }
            return hit.hit;
        }

        // Straight path between the ends mapped onto the areas.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            NavMeshHit s, t;
            path.pts = new Vector3[0];
            if (!SamplePosition(sourcePosition, out s, Reach, areaMask) || !SamplePosition(targetPosition, out t, Reach, areaMask))
            {
                return false;
            }
            // Corners are only the two mapped ends, even where the straight line between them
            // leaves the areas; Unity routes the path over the mesh and can give more corners.
            path.pts = new[] { s.position, t.position };
            return true;
        }

        static float Clamp(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }
    }

    // Walks its simulated position along a straight path in Update; moves the transform when updatePosition.
    public partial class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public int areaMask = NavMesh.AllAreas;
        /// <summary>
        /// Stored only: nothing in this stub reads it, while Unity uses it to pick the avoidance
        /// quality.
        /// </summary>
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        Vector3 _pos;
        Vector3[] _path;
        int _next;
        bool _placed;

        public bool isOnNavMesh { get { return isActiveAndEnabled && (_placed || Place(transform.position, 2f)); } }

        // Set by the owner when it moves the transform itself; the agent stays on the mesh.
        public Vector3 nextPosition
        {
            get { return _placed ? _pos : transform.position; }
            set { Place(value, _placed ? float.PositiveInfinity : 2f); }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                Vector3 to = (_path != null && _next < _path.Length ? _path[_next] : _pos) - _pos;
                return to.magnitude < 1e-4f ? Vector3.zero : to.normalized * speed;
            }
        }

        bool Place(Vector3 p, float max)
        {
            NavMeshHit h;
            if (NavMesh.SamplePosition(p, out h, max, areaMask))
            {
                _pos = h.position;
                _placed = true;
            }
            return _placed;
        }

        public bool SetDestination(Vector3 target)
        {
            NavMeshHit h;
            if (!isOnNavMesh || !NavMesh.SamplePosition(target, out h, float.PositiveInfinity, areaMask))
            {
                return false;
            }
            // The path is set at once as a straight line to the mapped target, with no search over
            // the mesh; Unity plans the path on the mesh and may leave it pending for some frames.
            _path = new[] { _pos, h.position };
            _next = 1;
            return true;
        }

        void Update()
        {
            Vector3 start = _pos;
            // The agent moves at full speed from the first frame and turns at once in the frame it
            // moves; Unity's agent speeds up by its acceleration and turns at its angular speed.
            float step = speed * Time.deltaTime;
            while (_placed && _path != null && step > 0f && _next < _path.Length)
            {
                Vector3 to = _path[_next] - _pos;
                float d = to.magnitude;
                if (d <= step)
                {
                    _pos = _path[_next++];
                    step -= d;
                }
                else
                {
                    _pos += to * (step / d);
                    step = 0f;
                }
            }
            Vector3 v = _pos - start;
            if (updatePosition && v.sqrMagnitude > 0f)
            {
                transform.position = _pos;
            }
            if (updateRotation && v.x * v.x + v.z * v.z > 1e-8f)
            {
                transform.rotation = Quaternion.Euler(0f, (float)(Math.Atan2(v.x, v.z) * 180.0 / Math.PI), 0f);
            }
        }
    }
}
