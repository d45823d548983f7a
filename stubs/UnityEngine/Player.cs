// Stand-in for Unity's player services (Time, Input, Debug, Application, PlayerPrefs, Resources,
// Screen, Cursor, QualitySettings, SceneManager): written from how the game's scripts call them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        internal static void Reset() { time = fixedTime = 0; frameCount = 0; timeScale = 1; deltaTime = Engine.FrameTime; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote,
        LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon, Semicolon, Less, Equals, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Vector2 axes, pendingAxes, pendingScroll;
        public static Vector3 mousePosition { get; set; } = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta { get; private set; }

        /// <summary>Host-facing: holds or lets go of a key or mouse button (KeyCode.Mouse0 + n).</summary>
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) held.Add(key); else held.Remove(key); }
        /// <summary>Host-facing: moves the mouse by this much on the next frame.</summary>
        public static void MoveMouse(float dx, float dy) { pendingAxes += new Vector2(dx, dy); }
        /// <summary>Host-facing: turns the wheel on the next frame.</summary>
        public static void Scroll(float dy) { pendingScroll += new Vector2(0, dy); }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in held) if (!before.Contains(k)) down.Add(k);
            foreach (KeyCode k in before) if (!held.Contains(k)) up.Add(k);
            axes = pendingAxes; pendingAxes = Vector2.zero;
            mouseScrollDelta = pendingScroll; pendingScroll = Vector2.zero;
        }
        internal static void EndFrame() { before.Clear(); before.UnionWith(held); }
        internal static void Reset() { held.Clear(); before.Clear(); down.Clear(); up.Clear(); axes = pendingAxes = pendingScroll = mouseScrollDelta = Vector2.zero; }

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// Only the two mouse axes are known here and any other name gives 0, including Horizontal
        /// and Vertical; Unity reads the axes set up in its Input Manager and throws for a name not
        /// set up there.
        /// </summary>
        public static float GetAxis(string name) => name == "Mouse X" ? axes.x : name == "Mouse Y" ? axes.y : 0;
    }

    public static class Debug
    {
        public static void Log(object m) => Engine.Log("[log] " + m);
        public static void LogWarning(object m) => Engine.Log("[warning] " + m);
        public static void LogError(object m) => Engine.Log("[error] " + m);
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { Engine.quitRequested = true; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class PlayerPrefs
    {
        /// <summary>The environment variable that names the file the values are kept in.</summary>
        public const string FileVariable = "TANKMANIA_PREFS";
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Environment.GetEnvironmentVariable(FileVariable) is string p && p.Length > 0 ? p
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TankMania", "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                values = new Dictionary<string, object>();
                loadedFrom = FilePath;
                if (File.Exists(loadedFrom))
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(kv =>
                (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
        /// <summary>Host-facing: forget the values read, so that the file is read again (a new start).</summary>
        public static void Reload() { values = null; }

        /// <summary>
        /// Every set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void SetString(string key, string v) => Set(key, v ?? "");
        public static void SetInt(string key, int v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, v);
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out object v) && v is string s ? s : def;
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : def;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
    }

    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object =>
            Engine.resources.TryGetValue(path, out var list) ? list.OfType<T>().ToArray() : new T[0];
    }

    public struct Resolution
    {
        public int width, height;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; private set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// The size changes at once here; Unity switches resolution only after the current frame
        /// has finished.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public static class QualitySettings
    {
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 3;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string name) { Engine.pendingScene = name; }
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
