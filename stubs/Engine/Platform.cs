// Stand-in for the engine: input, screen, cursor, application, log and player preferences. The
// host sets the input and reads what the game asked for (cursor, URLs opened, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Input
    {
        internal static readonly bool[] Held = new bool[3];
        internal static readonly bool[] Down = new bool[3];
        internal static readonly bool[] Up = new bool[3];
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static float Scroll;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>True on the frame the button was pressed only.</summary>
        public static bool GetMouseButtonDown(int button) => Down[button];
        public static bool GetMouseButton(int button) => Held[button];
        public static bool GetMouseButtonUp(int button) => Up[button];
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

        /// <summary>
        /// Any other axis reads 0 here, while Unity reads axes from the input settings and throws
        /// for a name that is not defined.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? Scroll : 0f;

        internal static void EndFrame()
        {
            Array.Clear(Down, 0, 3);
            Array.Clear(Up, 0, 3);
            KeysDown.Clear();
            Scroll = 0;
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(Held, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static bool fullScreen { get; set; } = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static Texture2D Current;

        /// <summary>
        /// Only the texture is kept; the hotspot and mode are ignored and nothing is drawn.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Current = texture; }
    }

    public static class Application
    {
        internal static readonly List<string> OpenedUrls = new List<string>();

        public static bool isPlaying => true;

        /// <summary>Ends the host's loop after this frame.</summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        public static void OpenURL(string url)
        {
            // The address is only recorded and logged here, not opened as in Unity.
            OpenedUrls.Add(url);
            Debug.Log("[Application] OpenURL " + url);
        }
    }

    public static class Debug
    {
        internal static readonly List<string> Errors = new List<string>();
        internal static bool Quiet;

        public static void Log(object message) { if (!Quiet) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (!Quiet) Console.WriteLine("Warning: " + message); }

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString());
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) => LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
    }

    /// <summary>Kept in a JSON file in the folder the host sets, so a later run reads what an earlier one saved.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> _values;
        internal static string Folder = Path.Combine(Path.GetTempPath(), "game-prefs");

        static string FilePath => Path.Combine(Folder, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, JsonElement>();
                return _values;
            }
        }

        internal static void Reload() { _values = null; }

        static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;

        /// <summary>
        /// A float saved with no fraction, such as SetFloat(key, 3f), reads back as 3 here; Unity's
        /// GetInt gives the default for a key stored as a float.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        /// <summary>
        /// Changes stay in memory until Save; Unity also writes preferences when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
