// Stand-in for Unity's UnityEngine.Component/Behaviour/MonoBehaviour (host engine, not rebuilt): plain working subset.
using System.Collections;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        /// <summary>
        /// An undefined tag here just compares unequal, whereas Unity reports it as an error.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;

        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Engine.Call(this, "Awake"); }
            if (this is Behaviour b && b.enabled && go.activeInHierarchy) Engine.Call(this, "OnEnable");
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => go.SendMessage(methodName, value, options);
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (go == null || destroyed || !go.activeInHierarchy) return;
                if (!awoken) Activate();
                else Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => isEnabled && !destroyed && go.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var r = (IEnumerator)Engine.Invoke(this, methodName, value);
            return r == null ? null : Engine.StartCoroutine(this, r);
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, c => c == routine);

        public void Invoke(string methodName, float time) => Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time, repeat = -1 });
        /// <summary>
        /// Here a repeatRate of zero or less gives a single call, because RunTimers drops the
        /// timer; Unity throws an exception for such a rate.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => Engine.timers.Add(new Engine.Timer { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
    }
}
