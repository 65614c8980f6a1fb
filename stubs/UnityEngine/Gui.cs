// A plain stand-in for the Unity engine: IMGUI draws nothing; a button or toggle returns true once
// for the label that the start's `gui` command names.
using System;

namespace UnityEngine
{
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); public TextAnchor alignment; public GUIStyle() { } public GUIStyle(GUIStyle o) { alignment = o.alignment; } }
    public class GUISkin : Object { public GUIStyle box = new GUIStyle(), textArea = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(); }
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        internal static string sPressed;
        /// <summary>The labels shown by the last frame's OnGUI.</summary>
        internal static readonly System.Collections.Generic.List<string> sLabels = new System.Collections.Generic.List<string>();
        internal static bool Take(string label)
        {
            if (sPressed == null || label != sPressed) return false;
            sPressed = null; return true;
        }
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();
        public delegate void WindowFunction(int id);
        /// <summary>
        /// Window here calls the window function once and returns the rect it was given, and
        /// DragWindow is empty, so a window never moves; in Unity, dragging a window changes the
        /// rect that Window returns.
        /// </summary>
        public static Rect Window(int id, Rect r, WindowFunction fn, string title) { fn(id); return r; }
        public static void DragWindow(Rect r) { }
        public static bool Button(Rect r, string text) => Take(text);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
        public static void Label(string text, params GUILayoutOption[] o) => GUI.sLabels.Add(text);
        public static void Label(string text, GUIStyle s, params GUILayoutOption[] o) => GUI.sLabels.Add(text);
        public static bool Button(string text, params GUILayoutOption[] o) => GUI.Take(text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) => GUI.Take(text) ? !value : value;
        /// <summary>
        /// TextArea returns the text it was given, so nothing typed is ever returned, unlike Unity,
        /// where it returns the edited text.
        /// </summary>
        public static string TextArea(string text, params GUILayoutOption[] o) => text;
        public static string TextArea(string text, GUIStyle s, params GUILayoutOption[] o) => text;
        public static void Space(float px) { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 p, params GUILayoutOption[] o) => p;
        public static void EndScrollView() { }
    }
}
