// Stand-in for Unity's player loop and Time (host engine, not rebuilt): the host drives frames through EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static event Action OnReset;
        public static event Action OnEndOfFrame;
        static float fixedAccumulator;

        // Destroys every object at once and clears the engine's static state.
        public static void Reset()
        {
            Engine.Clear();
            fixedAccumulator = 0f;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.fixedTime = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Input.Clear();
            Debug.exceptions.Clear();
            Resources.registry.Clear();
            PlayerPrefs.DeleteAll();
            Screen.width = 1280;
            Screen.height = 720;
            OnReset?.Invoke();
        }

        // Makes go a prefab asset: out of the scene (no messages, not found), ready for Instantiate. Call it on a new
        // GameObject before adding components (or parent children to it first) so that no Awake runs on the template.
        public static GameObject Prefab(GameObject go)
        {
            if (go.activeInHierarchy) go.DeactivateTree();
            go.transform.SetParent(null, false);
            Engine.ToAsset(go);
            return go;
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += deltaTime) Frame(deltaTime);
        }

        public static void Frame(float deltaTime = 0.02f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // realtimeSinceStartup advances by the simulated deltaTime each frame here, unlike
            // Unity, where it reads the real clock.
            Time.realtimeSinceStartup += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in Behaviours())
                    if (!b.started && b.isActiveAndEnabled) { any = b.started = true; Engine.Call(b, "Start"); }
            }

            fixedAccumulator += Time.deltaTime;
            float frameTime = Time.time, frameDelta = Time.deltaTime;
            // The number of fixed steps per frame has no cap here, unlike Unity, which limits the
            // time handled in one frame to Time.maximumDeltaTime, so a long deltaTime runs every
            // pending FixedUpdate.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Engine.RunCoroutines(1);
            }
            Time.time = frameTime;
            Time.deltaTime = frameDelta;

            Send("Update");
            Engine.RunTimers();
            Engine.RunCoroutines(0);
            foreach (var b in Behaviours())
            {
                var animator = b.go.GetComponent<Animator>();
                if (b.started && b.isActiveAndEnabled && animator != null && animator.enabled) Engine.Call(b, "OnAnimatorMove");
            }
            Send("LateUpdate");
            Engine.RunCoroutines(2);

            var due = Engine.pendingDestroy.FindAll(p => p.at <= Time.time);
            Engine.pendingDestroy.RemoveAll(p => p.at <= Time.time);
            foreach (var p in due) Engine.DestroyNow(p.obj);
            OnEndOfFrame?.Invoke();
        }

        static List<Behaviour> Behaviours()
        {
            var l = new List<Behaviour>();
            foreach (var c in Engine.components) if (c is Behaviour b) l.Add(b);
            return l;
        }

        static void Send(string message)
        {
            foreach (var b in Behaviours())
                if (b.started && b.isActiveAndEnabled) Engine.Call(b, message);
        }
    }

    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}
