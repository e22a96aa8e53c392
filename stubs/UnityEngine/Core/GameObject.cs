// Stand-in for Unity's UnityEngine.GameObject (host engine, not rebuilt): components, activity, tags, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed partial class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform tr;
        bool active = true;
        internal bool isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Type tt = types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            tr = (Transform)Activator.CreateInstance(tt);
            tr.go = this;
            components.Add(tr);
            Engine.gameObjects.Add(this);
            Engine.Register(tr);
            foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => tr;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && !isAsset && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy);
        /// <summary>
        /// CompareTag is a plain string comparison in this stub, unlike Unity, which reports an
        /// error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) ActivateTree();
            else if (was && !activeInHierarchy) DeactivateTree();
        }

        // Awake/OnEnable on everything in this subtree that is now active.
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) c.Activate();
            foreach (var ch in tr.children.ToArray()) ch.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            foreach (var c in components.ToArray()) if (c is Behaviour b && b.enabled && c.awoken) Engine.Call(c, "OnDisable");
            foreach (var ch in tr.children.ToArray()) if (ch.gameObject.active) ch.gameObject.DeactivateTree();
            Engine.StopCoroutinesOf(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Register(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var ch in tr.children)
                if ((c = ch.gameObject.GetComponentInChildren(type, includeInactive)) != null) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            CollectInChildren(l, includeInactive);
            return l.ToArray();
        }
        void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t);
            foreach (var ch in tr.children) ch.gameObject.CollectInChildren(l, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool found = false;
            foreach (var c in components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) found |= Engine.Call(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.gameObjects)
            {
                if (!g.activeInHierarchy) continue;
                if (g.name == name) return g;
                if (name.Contains('/'))
                {
                    var path = name.TrimStart('/');
                    int i = path.IndexOf('/');
                    if (g.tr.parentT == null && g.name == path.Substring(0, i))
                    {
                        var t = g.tr.Find(path.Substring(i + 1));
                        if (t != null) return t.gameObject;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// A tag with no match gives null in this stub, unlike Unity, which throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.gameObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        /// <summary>
        /// Only a MeshRenderer and a collider are added here, unlike Unity, which also adds a
        /// MeshFilter holding the primitive mesh.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: g.AddComponent<CapsuleCollider>(); break;
                default: g.AddComponent<BoxCollider>(); break;
            }
            return g;
        }
    }
}
