// Stand-in for Unity's UnityEngine.Object (host engine, not rebuilt): null rule for destroyed objects, Destroy, Instantiate, Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        internal int generation = Engine.generation; // objects made before EngineHost.Reset are gone with that scene
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed || o.generation != Engine.generation;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj)) Engine.pendingDestroy.Add((obj, Time.time + t));
        }
        /// <summary>
        /// allowDestroyingAssets is ignored here, unlike Unity, which refuses to destroy an asset
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Engine.Find(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var l = Engine.Find(typeof(T));
            var r = new T[l.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)l[i];
            return r;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
            => (T)Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, position, rotation, true);

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A non-GameObject original is copied shallowly here, so reference fields are
                // shared with it, unlike Unity, which copies its serialized data.
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var gos = new List<GameObject>();
            Collect(srcGo.transform, gos);
            foreach (var g in gos)
            {
                // Every field is copied, private and non-serialized ones included, unlike Unity's
                // Instantiate, which copies only serialized fields; the copier also deep-copies
                // lists, dictionaries and arrays, and keeps delegates only where their targets are
                // not engine objects.
                map[g] = g.MemberwiseClone();
                foreach (var c in g.components) map[c] = c.MemberwiseClone();
            }
            var copier = new Copier(map);
            var clones = new List<object>(map.Values);
            foreach (var o in clones) copier.RemapFields(o);
            var root = (GameObject)map[srcGo];
            root.transform.parentT = null;
            root.name = srcGo.name + "(Clone)";
            foreach (var o in clones)
            {
                var ob = (Object)o;
                ob.id = ++nextId;
                if (ob is GameObject g) { g.isAsset = false; Engine.gameObjects.Add(g); }
                else if (ob is Component c) { c.awoken = false; c.started = false; Engine.Register(c); }
            }
            var tr = root.transform;
            if (pos.HasValue)
            {
                tr.SetParent(parent, false);
                tr.position = pos.Value;
                tr.rotation = rot.Value;
            }
            else
            {
                tr.SetParent(parent, false);
                if (worldStays || parent == null)
                {
                    tr.position = srcGo.transform.position;
                    tr.rotation = srcGo.transform.rotation;
                }
            }
            if (root.activeInHierarchy) root.ActivateTree();
            return original is GameObject ? root : (Object)map[original];
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var ch in t.children) Collect(ch, list);
        }

        // Copies the fields of a cloned object: references into the original hierarchy point at the copies.
        sealed class Copier
        {
            static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
            static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            readonly Dictionary<object, object> map;
            public Copier(Dictionary<object, object> map) { this.map = map; }

            static FieldInfo[] Fields(Type t)
            {
                if (fieldCache.TryGetValue(t, out var f)) return f;
                fieldCache[t] = Array.Empty<FieldInfo>(); // guards recursive structs
                var l = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (var fi in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!Plain(fi.FieldType)) l.Add(fi);
                return fieldCache[t] = l.ToArray();
            }

            static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && Fields(t).Length == 0;

            public void RemapFields(object o)
            {
                foreach (var f in Fields(o.GetType()))
                {
                    var v = f.GetValue(o);
                    var n = Remap(v);
                    if (!ReferenceEquals(v, n) || f.FieldType.IsValueType) f.SetValue(o, n);
                }
            }

            object Remap(object v)
            {
                if (v == null) return null;
                var t = v.GetType();
                if (t.IsPrimitive || t.IsEnum || v is string || v is Type || v is MemberInfo) return v;
                if (map.TryGetValue(v, out var m)) return m;
                if (v is Object) return v;
                if (v is Delegate d)
                {
                    Delegate r = null;
                    foreach (var e in d.GetInvocationList()) if (!(e.Target is Object)) r = Delegate.Combine(r, e);
                    return r;
                }
                if (t.IsValueType)
                {
                    if (Fields(t).Length == 0) return v;
                    RemapFields(v); // v is a boxed copy
                    return v;
                }
                if (v is Array a)
                {
                    var na = (Array)a.Clone();
                    map[v] = na;
                    if (!Plain(t.GetElementType()))
                        for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i)), i);
                    return na;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var src = (IList)v;
                    var nl = (IList)Activator.CreateInstance(t, src.Count);
                    map[v] = nl;
                    foreach (var e in src) nl.Add(Remap(e));
                    return nl;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    var nd = (IDictionary)Activator.CreateInstance(t);
                    map[v] = nd;
                    foreach (DictionaryEntry e in (IDictionary)v) nd[Remap(e.Key)] = Remap(e.Value);
                    return nd;
                }
                if (t.Assembly != typeof(object).Assembly && !t.IsGenericType && !t.IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    var c = memberwise.Invoke(v, null);
                    map[v] = c;
                    RemapFields(c);
                    return c;
                }
                return v;
            }
        }
    }
}
