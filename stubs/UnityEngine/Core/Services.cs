// Stand-in for Unity's small engine services (host engine, not rebuilt): Resources, PlayerPrefs, Application, Screen, Debug, Input...
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        internal static readonly Dictionary<string, List<Object>> registry = new();

        // Host API: makes obj loadable under path (as a file under a Resources folder would be); a GameObject becomes a prefab asset.
        public static void Register(string path, Object obj)
        {
            if (obj is GameObject g && !g.isAsset) EngineHost.Prefab(g);
            if (!registry.TryGetValue(path, out var l)) registry[path] = l = new List<Object>();
            l.Add(obj);
        }
        public static Object Load(string path, Type type)
            => registry.TryGetValue(path, out var l) ? l.FirstOrDefault(o => o && type.IsInstanceOfType(o)) : null;
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public static partial class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are lost when the process ends, unlike Unity's
        /// PlayerPrefs, which persist between runs.
        /// </summary>
        static readonly Dictionary<string, object> values = new();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public static partial class Application
    {
        /// <summary>
        /// A writable field that is always true unless set, unlike Unity's read-only property.
        /// </summary>
        public static bool isPlaying = true;
    }

    public static partial class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static partial class QualitySettings
    {
        /// <summary>
        /// The quality level is fixed here, unlike Unity, which returns the level set for the
        /// project or chosen at runtime.
        /// </summary>
        static int level = 2;
        public static int GetQualityLevel() => level;
    }

    public static partial class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        // Exceptions thrown by game code inside engine callbacks are kept here (as Unity's console would show them).
        public static readonly List<Exception> exceptions = new();
        public static void LogException(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e);
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public enum KeyCode { E = 101, M = 109 }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new(), down = new();
        static Input() { EngineHost.OnEndOfFrame += () => { down.Clear(); }; }

        // Host API: presses or releases a key; Down lasts until the end of the next frame.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            else if (!pressed) held.Remove(key);
        }
        internal static void Clear() { held.Clear(); down.Clear(); }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Call(o, "Awake");
            Engine.Call(o, "OnEnable");
            return o;
        }
    }
}
