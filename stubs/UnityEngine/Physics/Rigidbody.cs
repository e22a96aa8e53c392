// Stand-in for Unity's Rigidbody, joints, hits and collisions (host engine, not rebuilt): plain velocity integration.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum CollisionDetectionMode { ContinuousDynamic }

    [Flags]
    public enum RigidbodyConstraints { FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        Vector3 _dv;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // Forces act at the next simulation step, as in Unity. No rotation is simulated.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            _dv += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force / mass : mode == ForceMode.Acceleration ? force * dt : force * (dt / mass);
        }

        /// <summary>
        /// The position is ignored, so no torque arises, whereas Unity also turns the body when the
        /// force is applied off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        internal void Step(float dt)
        {
            Vector3 v = velocity + _dv;
            _dv = Vector3.zero;
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            v *= Math.Max(0f, 1f - drag * dt);
            int c = (int)constraints;
            v = new Vector3((c & 2) != 0 ? 0f : v.x, (c & 4) != 0 ? 0f : v.y, (c & 8) != 0 ? 0f : v.z);
            Joint j = GetComponent<Joint>();
            if (j && !j.broken)
            {
                Vector3 cv = j.connectedBody ? j.connectedBody.velocity : Vector3.zero;
                float f = mass * (v - cv).magnitude / dt;
                if (f > j.breakForce)
                {
                    j.Break(f);
                }
                else
                {
                    // A holding joint just copies the connected body's velocity, or zero with no
                    // body, whereas Unity's joint solver constrains relative position and
                    // rotation.
                    v = cv;
                }
            }
            velocity = v;
            transform.position += v * dt;
        }
    }

    public partial class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
        internal bool broken;

        internal void Break(float force)
        {
            broken = true;
            gameObject.SendMessage("OnJointBreak", force, SendMessageOptions.DontRequireReceiver);
            Destroy(this);
        }
    }

    public partial class FixedJoint : Joint
    {
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
    }

    public partial class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r ? r.transform : collider.transform; } }
    }
}
