// A plain stand-in for the Unity engine: the application, its paths, logging, time, PlayerPrefs,
// Resources, the screen, input, and the attributes and enums that the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian }
    public enum CursorMode { Auto, ForceSoftware }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteMeshType { FullRect, Tight }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }

    public static class Application
    {
        internal static string sAppFolder = AppContext.BaseDirectory;
        internal static bool sQuit;
        public static string dataPath => Path.Combine(sAppFolder, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        static string Home => Environment.GetEnvironmentVariable("GAME_HOME") is string h && h.Length > 0 ? h : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game");
        public static string persistentDataPath { get { var p = Path.Combine(Home, "persistent"); Directory.CreateDirectory(p); return p; } }
        public static string temporaryCachePath { get { var p = Path.Combine(Home, "cache"); Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// Fixed values: platform, editor flag, system language and reachability never follow the
        /// machine, whereas Unity reports the real ones.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.French;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string s, string st, LogType t) => logMessageReceived?.Invoke(s, st, t);
        /// <summary>
        /// Only logs the URL, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        /// <summary>
        /// Only sets sQuit, whereas Unity closes the player.
        /// </summary>
        public static void Quit() => sQuit = true;
    }

    public static class Debug
    {
        static void Write(LogType t, object msg, string stack)
        {
            string s = msg?.ToString() ?? "Null";
            lock (typeof(Debug)) Console.Out.WriteLine("[" + t + "] " + s.Replace("\r", "").Replace("\n", "\\n"));
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == Loop.sMainThread) Application.RaiseLog(s, stack, t);
        }
        public static void Log(object m) => Write(LogType.Log, m, "");
        public static void Log(object m, Object ctx) => Log(m);
        public static void LogWarning(object m) => Write(LogType.Warning, m, "");
        public static void LogWarning(object m, Object ctx) => LogWarning(m);
        public static void LogError(object m) => Write(LogType.Error, m, Environment.StackTrace);
        public static void LogError(object m, Object ctx) => LogError(m);
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, e.StackTrace ?? "");
        /// <summary>
        /// Does nothing, whereas Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public static class Time
    {
        internal static readonly System.Diagnostics.Stopwatch sClock = System.Diagnostics.Stopwatch.StartNew();
        internal static float sTime, sDelta;
        public static float time => sTime;
        public static float deltaTime => sDelta;
    }

    public static class Screen
    {
        internal static int sWidth = 1280, sHeight = 720;
        public static int width => sWidth;
        public static int height => sHeight;
        /// <summary>
        /// A fixed 96 dpi and a default size of 1280x720, whereas Unity reports the actual display.
        /// </summary>
        public static float dpi => 96;
    }

    /// <summary>
    /// Empty body: the cursor never changes.
    /// </summary>
    public static class Cursor { public static void SetCursor(Texture2D t, Vector2 hot, CursorMode m) { } }

    /// <summary>
    /// Kept in memory only, not on the system clipboard as in Unity.
    /// </summary>
    public static class GUIUtility { public static string systemCopyBuffer { get; set; } = ""; }

    /// <summary>
    /// Any name other than UI gives 0, whereas Unity gives -1 for an undefined layer.
    /// </summary>
    public static class LayerMask { public static int NameToLayer(string n) => n == "UI" ? 5 : 0; }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> sData;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Data
        {
            get
            {
                if (sData != null) return sData;
                sData = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var l in File.ReadAllLines(FilePath)) { int i = l.IndexOf('\t'); if (i > 0) sData[Uri.UnescapeDataString(l.Substring(0, i))] = Uri.UnescapeDataString(l.Substring(i + 1)); }
                return sData;
            }
        }
        static void Save() => File.WriteAllLines(FilePath, Data.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        internal static void Reload() => sData = null;
        public static bool HasKey(string k) => Data.ContainsKey(k);
        /// <summary>
        /// Every Set rewrites the whole file at once, whereas Unity writes to disk on Save or on
        /// quit; all values are shared as text here, so GetInt reads a number stored with
        /// SetString.
        /// </summary>
        public static void SetString(string k, string v) { Data[k] = v ?? ""; Save(); }
        public static string GetString(string k) => GetString(k, "");
        public static string GetString(string k, string d) => Data.TryGetValue(k, out var v) ? v : d;
        public static void SetFloat(string k, float v) => SetString(k, v.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static float GetFloat(string k) => GetFloat(k, 0);
        public static float GetFloat(string k, float d) => Data.TryGetValue(k, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : d;
        public static void SetInt(string k, int v) => SetString(k, v.ToString());
        public static int GetInt(string k) => GetInt(k, 0);
        public static int GetInt(string k, int d) => Data.TryGetValue(k, out var v) && int.TryParse(v, out var i) ? i : d;
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save(bool unused) => Save();
    }

    public class TextAsset : Object
    {
        readonly string mText;
        public TextAsset(string text) { mText = text; }
        public string text => mText;
    }

    /// <summary>Loads from src/Resources (copied next to the program); what isn't there is a placeholder.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
        internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type t)
        {
            string key = t.Name + ":" + path;
            if (sCache.TryGetValue(key, out var o) && o) return o;
            // A prefab asked for as an Object is the one asked for as a GameObject.
            if (t == typeof(Object) && sCache.TryGetValue("GameObject:" + path, out o) && o) return o;
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Folder, path)) ?? Folder)
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Folder, path)), Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (t == typeof(TextAsset) || (t == typeof(Object) && file != null && !IsImage(file)))
                o = file != null ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            else if (t == typeof(Texture2D) || t == typeof(Texture) || (t == typeof(Object) && file != null))
            { var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) }; if (file != null) tex.LoadImage(File.ReadAllBytes(file)); o = tex; }
            else if (t == typeof(Sprite))
            { var tex = (Texture2D)Load(path, typeof(Texture2D)); o = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); o.name = Path.GetFileName(path); }
            else if (t == typeof(AudioClip)) o = new AudioClip { name = Path.GetFileName(path) };
            else if (t == typeof(Font)) o = new Font { name = Path.GetFileName(path) };
            else if (t == typeof(Material)) o = new Material((Shader)null) { name = Path.GetFileName(path) };
            else o = new GameObject(Path.GetFileName(path), true) { mPlaceholder = true };
            sCache[key] = o;
            if (o is GameObject) sCache["GameObject:" + path] = o;
            return o;
        }
        static bool IsImage(string f) => f.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>();
        /// <summary>
        /// Completes at once and unloads nothing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { mDone = true };
    }

    public class AsyncOperation { internal volatile bool mDone; public bool isDone => mDone; public float progress => mDone ? 1 : 0; }

    /// <summary>Input as the start's commands make it: keys down for one frame, the mouse where it was moved.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sHeld = new HashSet<KeyCode>();
        internal static Vector3 sMouse;
        public static bool GetKey(KeyCode k) => sKeys.Contains(k) || sHeld.Contains(k);
        public static bool GetKeyDown(KeyCode k) => sKeys.Contains(k);
        /// <summary>
        /// Always false, and the scroll delta is always zero, whereas Unity reports real input.
        /// </summary>
        public static bool GetKeyUp(KeyCode k) => false;
        public static bool GetMouseButton(int b) => false;
        public static Vector3 mousePosition => sMouse;
        public static Vector2 mouseScrollDelta => Vector2.zero;
    }
}
