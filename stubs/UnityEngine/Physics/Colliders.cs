// Stand-in for Unity's colliders (host engine, not rebuilt): plain shapes (box, sphere, capsule as a swept sphere).
using System;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // Takes part in queries and contacts.
        internal bool Live { get { return this && enabled && Shaped && gameObject.activeInHierarchy; } }

        internal virtual bool Shaped { get { return true; } }

        // Segment a-b swept by radius r (sphere: a == b).
        internal virtual void Seg(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.position;
            r = 0f;
        }

        internal virtual void Aabb(out Vector3 lo, out Vector3 hi)
        {
            Vector3 a, b;
            float r;
            Seg(out a, out b, out r);
            Vector3 e = new Vector3(r, r, r);
            lo = Physics.Min(a, b) - e;
            hi = Physics.Max(a, b) + e;
        }

        internal float MaxScale(int skip)
        {
            Vector3 s = transform.lossyScale;
            float m = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != skip)
                {
                    m = Math.Max(m, Math.Abs(Physics.Comp(s, i)));
                }
            }
            return m;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Aabb(out Vector3 lo, out Vector3 hi)
        {
            Vector3 h = size * 0.5f;
            lo = hi = transform.TransformPoint(center - h);
            for (int i = 1; i < 8; i++)
            {
                Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z));
                lo = Physics.Min(lo, p);
                hi = Physics.Max(hi, p);
            }
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void Seg(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(center);
            r = radius * MaxScale(-1);
        }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override void Seg(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 c = transform.TransformPoint(center);
            r = radius * MaxScale(direction);
            float half = Math.Max(0f, height * Math.Abs(Physics.Comp(transform.lossyScale, direction)) * 0.5f - r);
            Vector3 ax = transform.rotation * Physics.Axis(direction, half);
            a = c - ax;
            b = c + ax;
        }
    }

    // Wheels take no part in queries or contacts here (the car stand-in drives its body directly).
    public partial class WheelCollider : Collider
    {
        public float radius = 0.5f;

        internal override bool Shaped { get { return false; } }
    }
}
