using UnityEngine;

// Switches a character between animation and ragdoll: ragdolled stops the animator, frees the bone bodies and
// takes the root capsule out; standing up again puts the root where the hips lie and the bones back in their pose.
public class RagdollHelper : MonoBehaviour
{
    public float pushTime = 1f;

    private bool _ragdolled;
    private float _changedTime = float.NegativeInfinity;
    private Transform[] _bones = new Transform[0];
    private Vector3[] _bonePositions = new Vector3[0];
    private Quaternion[] _boneRotations = new Quaternion[0];

    public bool ragdolled
    {
        get { return _ragdolled; }
        set
        {
            if (_ragdolled == value)
            {
                return;
            }
            _ragdolled = value;
            _changedTime = Time.time;
            if (value)
            {
                SavePose();
            }
            else
            {
                RestorePose();
            }

            Animator animator = GetComponent<Animator>();
            if (animator)
            {
                animator.enabled = !value;
            }
            Collider capsule = GetComponent<CapsuleCollider>();
            if (capsule)
            {
                capsule.enabled = !value;
            }
            foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>())
            {
                if (body.gameObject != gameObject)
                {
                    body.isKinematic = !value;
                }
            }
        }
    }

    // Called in the character's fixed step: while the bones carry the body, the root body rests.
    public void ManualFixedUpdate()
    {
        Rigidbody root = GetComponent<Rigidbody>();
        if (_ragdolled && root && !root.isKinematic)
        {
            root.velocity = Vector3.zero;
        }
    }

    // Just after falling or getting up a character may push others over (and is not pushed itself).
    public bool AccessPushNPC()
    {
        return Time.time - _changedTime < pushTime;
    }

    private void SavePose()
    {
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        _bones = new Transform[bodies.Length];
        _bonePositions = new Vector3[bodies.Length];
        _boneRotations = new Quaternion[bodies.Length];
        for (int i = 0; i < bodies.Length; i++)
        {
            _bones[i] = bodies[i].transform;
            _bonePositions[i] = _bones[i].localPosition;
            _boneRotations[i] = _bones[i].localRotation;
        }
    }

    private void RestorePose()
    {
        Transform hips = null;
        Vector3 hipsPosition = Vector3.zero;
        for (int i = 0; i < _bones.Length; i++)
        {
            if (_bones[i] != null && _bones[i] != transform)
            {
                if (hips == null)
                {
                    hips = _bones[i];
                    hipsPosition = hips.position;
                }
                _bones[i].localPosition = _bonePositions[i];
                _bones[i].localRotation = _boneRotations[i];
            }
        }
        if (hips != null)
        {
            Vector3 shift = hipsPosition - hips.position;
            shift.y = 0f;
            transform.position += shift;
        }
    }
}
