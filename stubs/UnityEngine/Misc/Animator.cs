// Stand-in for Unity's Animator and its types (host engine, not rebuilt): parameters and played states are kept, no clips run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { AnimatePhysics }

    public enum HumanBodyBones
    {
        Hips, Spine, Neck, Head, LeftShoulder, RightShoulder, LeftHand, RightHand, LastBone = 55
    }

    public partial class Animator : Behaviour
    {
        const int MaxLayers = 8;

        public float speed = 1f;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        // The game's controller has base, upper-body and fighting layers (MagicAttack reads layer 2); the host may change it.
        public int layerCount { get; set; } = 3;
        // Root motion of the current frame: zero unless the host sets it, or the locomotion below gives it.
        public Vector3 deltaPosition { get; set; }
        public Quaternion deltaRotation { get; set; } = Quaternion.identity;
        // What the locomotion clips would move: metres per second at Forward = 1 (clip data the host sets; 0: none).
        public float rootMotionSpeed;

        void Update()
        {
            if (rootMotionSpeed > 0f) deltaPosition = transform.forward * (GetFloat("Forward") * rootMotionSpeed * speed * Time.deltaTime);
            // As the clips would, the animator writes the bones' pose each frame (here the first one), so that turns the
            // game adds to bones in LateUpdate (aiming) start from it every frame.
            if (pose == null)
            {
                pose = new List<Transform>();
                for (int i = 0; i < (int)HumanBodyBones.LastBone; i++)
                    if (GetBoneTransform((HumanBodyBones)i) is Transform b) pose.Add(b);
                poseRotations = pose.ConvertAll(b => b.localRotation);
            }
            for (int i = 0; i < pose.Count; i++) if (pose[i] != null) pose[i].localRotation = poseRotations[i];
        }

        List<Transform> pose;
        List<Quaternion> poseRotations;

        Dictionary<int, object> values = new Dictionary<int, object>();
        int owner;
        string[] states = new string[MaxLayers];
        float[] stateStart = new float[MaxLayers];

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        // Object.Instantiate copies fields by reference: a copy takes its own parameter table before using it.
        Dictionary<int, object> Values
        {
            get
            {
                if (owner != GetInstanceID()) { values = new Dictionary<int, object>(values); owner = GetInstanceID(); }
                return values;
            }
        }

        T Get<T>(int id) => Values.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Values[id] = value;
        // Damped: moves toward the value by deltaTime/dampTime of the remaining gap.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            SetFloat(id, dampTime > 0f ? cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime) : value);
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Values[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Values[id] = value;

        // A trigger stays set until ResetTrigger (no transitions consume it here).
        public void SetTrigger(int id) => SetBool(id, true);
        public void ResetTrigger(int id) => SetBool(id, false);
        // Host/test side: whether the trigger is set.
        public bool IsTriggerSet(string name) => GetBool(name);

        // Records the state as the layer's current one (layer -1 means the base layer); null or "" empties the layer.
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (layer < 0) layer = 0;
            states[layer] = string.IsNullOrEmpty(stateName) ? null : stateName;
            stateStart[layer] = Time.time - Mathf.Max(0f, normalizedTime);
        }

        // Clips are taken as one second long: normalizedTime counts seconds since Play, times speed.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo(states[layerIndex], (Time.time - stateStart[layerIndex]) * speed);

        // One clip while a state plays on the layer, none while the layer is empty.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
            => states[layerIndex] == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo() };

        // The descendant named after the bone (e.g. "RightHand"), else null.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => FindChild(transform, humanBoneId.ToString());

        static Transform FindChild(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (c.name == name) return c;
                c = FindChild(c, name);
                if (c != null) return c;
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }

        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        // Matches "State" or "Layer.State" against the state last played on the layer.
        public bool IsName(string name) => state != null && (name == state || name.EndsWith("." + state));
    }

    public struct AnimatorClipInfo { }

    public partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
