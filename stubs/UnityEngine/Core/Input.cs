// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (UnityEngine): a device whose keys, mouse buttons and touches
// the program running the frame loop gives (PressKey/ReleaseKey, PressMouseButton/ReleaseMouseButton, SetTouches);
// a press or release given between frames is seen (GetKeyDown, GetMouseButtonDown/Up, a Began/Ended touch) during
// the next frame only, and EngineLoop clears it after that frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static Touch[] s_Touches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        public static float GetAxis(string axisName) { return 0f; }

        // ---------- the device's part, for the program that runs the frame loop ----------

        public static void PressKey(KeyCode key)
        {
            if (s_Held.Add(key)) s_Down.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (s_Held.Remove(key)) s_Up.Add(key);
        }

        // Button 0 is the left one; position is in pixels from the bottom left of the Screen.
        public static void PressMouseButton(int button, Vector3 position)
        {
            mousePosition = position;
            PressKey(KeyCode.Mouse0 + button);
        }

        public static void ReleaseMouseButton(int button, Vector3 position)
        {
            mousePosition = position;
            ReleaseKey(KeyCode.Mouse0 + button);
        }

        // The fingers now on the screen, with their phases; after a frame Ended and Canceled ones are lifted
        // and the rest stay where they are (Stationary) until the next call.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = (Touch[])touches.Clone();
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Touches = Array.FindAll(s_Touches, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Length; i++)
            {
                s_Touches[i].phase = TouchPhase.Stationary;
                s_Touches[i].deltaPosition = Vector2.zero;
            }
        }

        internal static void ResetState()
        {
            EndFrame();
            s_Held.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
