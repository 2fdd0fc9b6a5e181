// Stand-in for Unity's engine (UnityEngine), which can't be had here: Input answers from the keys and pad
// buttons that the host hands it for a frame (through EngineHost).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_QueuedKeys = new HashSet<KeyCode>();
        static readonly HashSet<string> s_QueuedButtons = new HashSet<string>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static HashSet<string> s_Buttons = new HashSet<string>();
        static readonly Dictionary<string, float> s_QueuedAxes = new Dictionary<string, float>();
        static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string[] s_Joysticks = new string[0];

        internal static void QueueKeys(KeyCode[] keys) { foreach (KeyCode k in keys) s_QueuedKeys.Add(k); }
        internal static void QueueButtons(string[] buttons) { foreach (string b in buttons) s_QueuedButtons.Add(b); }
        internal static void SetJoysticks(string[] names) => s_Joysticks = names ?? new string[0];
        internal static void QueueAxis(string axis, float value) => s_QueuedAxes[axis] = value;

        internal static void BeginFrame()
        {
            s_Keys = new HashSet<KeyCode>(s_QueuedKeys);
            s_Buttons = new HashSet<string>(s_QueuedButtons);
            s_Axes = new Dictionary<string, float>(s_QueuedAxes);
            s_QueuedKeys.Clear();
            s_QueuedButtons.Clear();
            s_QueuedAxes.Clear();
        }
        internal static void EndFrame()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            s_Axes.Clear();
        }
        internal static void Reset()
        {
            s_QueuedKeys.Clear(); s_QueuedButtons.Clear(); s_Keys.Clear(); s_Buttons.Clear(); s_QueuedAxes.Clear(); s_Axes.Clear();
            s_Joysticks = new string[0];
        }

        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        public static bool GetButtonDown(string buttonName) => s_Buttons.Contains(buttonName);
        public static bool anyKeyDown => s_Keys.Count > 0 || s_Buttons.Count > 0;

        /// <summary>An axis moved for the frame (the pad's d-pad), else at rest.</summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float value) ? value : 0f;
        /// <summary>
        /// Does nothing here; in Unity it sets every axis to zero and releases every button for one
        /// frame.
        /// </summary>
        public static void ResetInputAxes() { }

        public static bool GetMouseButtonDown(int button) => s_Keys.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// This is the same as GetMouseButtonDown, true only in the frame that the button was
        /// queued for, where Unity reports it for every frame it is held.
        /// </summary>
        public static bool GetMouseButton(int button) => s_Keys.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Always the origin, where Unity gives the pointer's current position in pixels.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;

        public static bool touchSupported => false;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => new Touch();

        public static string[] GetJoystickNames() => s_Joysticks.ToArray();
    }
}
