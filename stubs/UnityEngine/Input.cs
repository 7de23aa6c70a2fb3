// Stand-in for Unity's Input: reports what the host or a test set through Engine.SetMouse/PressKey/...
// for the coming frame; the Down/Up flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static readonly bool[] s_Mouse = new bool[3];
        internal static readonly bool[] s_MouseDown = new bool[3];
        internal static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(); // held for the next frame only
        internal static float s_Scroll;

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }

        public static bool GetKey(KeyCode key) { return s_Pressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
        }

        // After a frame: one-frame flags clear.
        internal static void EndFrame()
        {
            for (int i = 0; i < s_Mouse.Length; i++)
                s_MouseDown[i] = false;
            s_Down.Clear();
            s_Up.Clear();
            s_Up.UnionWith(s_Pressed); // a key pressed for one frame is up on the next
            s_Pressed.Clear();
            s_Scroll = 0f;
        }

        internal static void Clear()
        {
            EndFrame();
            s_Up.Clear();
            for (int i = 0; i < s_Mouse.Length; i++) s_Mouse[i] = false;
            s_MousePosition = Vector3.zero;
        }
    }
}
