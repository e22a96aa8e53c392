// Stand-in for Unity's scene runtime (host engine, not rebuilt): registry of live objects, messages, coroutines, timers, destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal static readonly List<GameObject> gameObjects = new();
        internal static readonly List<Component> components = new();
        static readonly Dictionary<Type, List<Component>> byType = new();
        internal static readonly List<(Object obj, float at)> pendingDestroy = new();
        internal static readonly List<Timer> timers = new();
        internal static readonly List<Coroutine> coroutines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static readonly Dictionary<Type, PropertyInfo> enabledProps = new();

        internal sealed class Timer { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static void Register(Component c)
        {
            components.Add(c);
            foreach (var kv in byType) if (kv.Key.IsInstanceOfType(c)) kv.Value.Add(c);
        }
        static void Unregister(Component c)
        {
            components.Remove(c);
            foreach (var kv in byType) if (kv.Key.IsInstanceOfType(c)) kv.Value.Remove(c);
        }

        // Live objects of a type on active objects (Behaviours and components with an 'enabled' property must be enabled).
        internal static List<Object> Find(Type t)
        {
            var r = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(t))
            {
                foreach (var g in gameObjects) if (g.activeInHierarchy) r.Add(g);
                return r;
            }
            if (!byType.TryGetValue(t, out var list))
                byType[t] = list = components.FindAll(t.IsInstanceOfType);
            foreach (var c in list) if (!c.destroyed && c.go.activeInHierarchy && Enabled(c)) r.Add(c);
            return r;
        }

        internal static bool Enabled(Component c)
        {
            if (c is Behaviour b) return b.enabled;
            var t = c.GetType();
            if (!enabledProps.TryGetValue(t, out var p)) enabledProps[t] = p = t.GetProperty("enabled", typeof(bool));
            return p == null || (bool)p.GetValue(c);
        }

        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var b = t; b != null && m == null; b = b.BaseType)
                foreach (var mi in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; if (mi.GetParameters().Length == 0) break; }
            return methods[(t, name)] = m;
        }

        internal static object Invoke(Object target, string name, object arg = null)
        {
            var m = Method(target.GetType(), name);
            if (m == null) { Debug.LogError("Method " + name + " not found on " + target.GetType().Name); return null; }
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // Calls a message if the component has it; an IEnumerator result runs as a coroutine. Returns whether it exists.
        internal static bool Call(Object c, string name, object arg = null)
        {
            var m = Method(c.GetType(), name);
            if (m == null) return false;
            object r = null;
            try { r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            if (r is IEnumerator en && c is MonoBehaviour mb) StartCoroutine(mb, en);
            return true;
        }

        internal static void ToAsset(GameObject g)
        {
            g.isAsset = true;
            gameObjects.Remove(g);
            foreach (var c in g.components) Unregister(c);
            foreach (var ch in g.tr.children) ToAsset(ch.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // A Transform passed here destroys its whole object in this stub; Unity refuses to
            // destroy a Transform and only logs an error.
            if (obj is GameObject g) DestroyTree(g, true);
            else if (obj is Transform t) DestroyTree(t.gameObject, true);
            else if (obj is Component c) { DestroyComponent(c); c.go.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject g, bool top)
        {
            if (top && g.activeInHierarchy) g.DeactivateTree();
            foreach (var ch in g.tr.children.ToArray()) DestroyTree(ch.gameObject, false);
            foreach (var c in g.components.ToArray()) DestroyComponent(c);
            if (top) g.tr.parentT?.children.Remove(g.tr);
            g.destroyed = true;
            gameObjects.Remove(g);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.enabled && c.awoken && c.go.activeInHierarchy) Call(c, "OnDisable");
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            Unregister(c);
            timers.RemoveAll(t => t.owner == (object)c);
            coroutines.RemoveAll(k => k.owner == (object)c);
        }

        internal static int generation;

        internal static void Clear()
        {
            // unloading the scene: OnDisable/OnDestroy as Unity sends them, then drop what is left (assets included)
            foreach (var g in gameObjects.ToArray()) if (g.tr.parentT == null) DestroyNow(g);
            foreach (var c in components) c.destroyed = true;
            foreach (var g in gameObjects) g.destroyed = true;
            gameObjects.Clear(); components.Clear(); byType.Clear();
            pendingDestroy.Clear(); timers.Clear(); coroutines.Clear();
            generation++;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            if (!owner.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object is inactive!"); c.done = true; return c; }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.FindAll(k => k.owner == (object)owner && match(k))) { c.done = true; coroutines.Remove(c); }
        }

        internal static void StopCoroutinesOf(GameObject g)
        {
            foreach (var c in coroutines.FindAll(k => k.owner.go == (object)g)) { c.done = true; coroutines.Remove(c); }
        }

        // Runs the coroutine until its next wait.
        static void Step(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); }
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2) { c.stack.Push(e2); continue; }
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                c.wait = y ?? c;
                c.resumedFrame = Time.frameCount;
                break;
            }
        }

        // Resumes the coroutines whose wait is over; 'phase' picks fixed-step and end-of-frame waits.
        internal static void RunCoroutines(int phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                var w = c.wait;
                // Yielded values the switch does not name, such as an AsyncOperation, resume on
                // the next frame in this stub, while Unity waits until the operation is done.
                bool ready = phase switch
                {
                    1 => w is WaitForFixedUpdate,
                    2 => w is WaitForEndOfFrame,
                    _ => w switch
                    {
                        WaitForFixedUpdate or WaitForEndOfFrame => false,
                        WaitForSeconds => Time.time >= c.resumeAt,
                        Coroutine k when k != c => k.done,
                        _ => c.resumedFrame < Time.frameCount
                    }
                };
                if (ready) Step(c);
            }
        }

        internal static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time < t.at) continue;
                if (t.owner.destroyed) { timers.Remove(t); continue; }
                if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
                Invoke(t.owner, t.method);
            }
        }
    }
}
