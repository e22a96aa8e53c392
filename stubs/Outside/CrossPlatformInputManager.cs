// Stand-in for Standard Assets' CrossPlatformInputManager (outside code that can't be had): the host sets virtual axes and buttons as on-screen controls do.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static partial class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();

        // Down/Up flags last until the end of the frame that sees them; EngineHost.Reset clears everything.
        static CrossPlatformInputManager()
        {
            EngineHost.OnEndOfFrame += () => { down.Clear(); up.Clear(); };
            EngineHost.OnReset += () => { axes.Clear(); held.Clear(); down.Clear(); up.Clear(); };
        }

        // Host side.
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetButtonDown(string name)
        {
            if (held.Add(name)) down.Add(name);
        }
        public static void SetButtonUp(string name)
        {
            held.Remove(name);
            up.Add(name);
        }

        // Game side.
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetButtonUp(string name) => up.Contains(name);
    }
}
