// Stand-in for Unity's engine (UnityEngine), which can't be had here: the immediate-mode GUI draws nothing;
// it records the buttons of each pass, and a button answers true in the pass where the host clicked it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static readonly List<string> s_Buttons = new List<string>();
        static List<string> s_LastButtons = new List<string>();
        static string s_PendingClick;
        static string s_Click;

        internal static IReadOnlyList<string> LastButtons => s_LastButtons;
        internal static void QueueClick(string label) => s_PendingClick = label;
        internal static void BeginFrame()
        {
            s_Buttons.Clear();
            s_Click = s_PendingClick;
            s_PendingClick = null;
        }
        internal static void EndFrame() => s_LastButtons = new List<string>(s_Buttons);
        internal static void Reset()
        {
            s_Buttons.Clear(); s_LastButtons = new List<string>(); s_PendingClick = null; s_Click = null;
        }

        internal static bool Press(string text)
        {
            s_Buttons.Add(text);
            if (s_Click == null || !text.StartsWith(s_Click)) return false;
            s_Click = null;
            return true;
        }

        public static bool Button(Rect position, string text) => Press(text);
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Press(text);
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
    }
}
