// Stand-ins for the engine's runtime services: application, stored preferences, input, time,
// screen, device, log, sound and immediate-mode GUI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum SystemLanguage { English, Russian, Belarusian, Ukrainian }
    public enum KeyCode { Escape }
    public enum TextAnchor { UpperCenter }

    public static class Application
    {
        public static int targetFrameRate;

        public static SystemLanguage systemLanguage =>
            Enum.TryParse(CultureInfo.CurrentUICulture.Parent.EnglishName, out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>Swaps the scene at the end of the frame.</summary>
        public static void LoadLevel(string name) => Engine.level = name;

        public static void Quit() => Engine.Running = false;

        /// <summary>
        /// The URL is printed instead of being opened by the system as Unity does; tests read this
        /// line.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }

    /// <summary>Kept in a JSON file: PLAYERPREFS_FILE, else playerprefs.json in the working folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";

        static Dictionary<string, string> Values
        {
            get {
                if (loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(Values[key]) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static class Input
    {
        internal static bool escape;

        /// <summary>The host delivers a key; GetKeyDown is true for it until the frame ends.</summary>
        public static void Press(KeyCode key) => escape = true;

        public static bool GetKeyDown(KeyCode key) => escape;
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920, sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The identifier is built from the machine name, unlike Unity's identifier for the device.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// The clip is not played; a line with the object's name is printed.
        /// </summary>
        public void Play() => Console.WriteLine("sound: " + name);
    }

    /// <summary>A blank placeholder for the game's art.</summary>
    public class Sprite : Object
    {
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    public struct Color
    {
        public static Color white;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        /// <summary>About 0.6 of the font size a character, 1.2 of it a line.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = content.text.Split('\n');
            return new Vector2(lines.Max(l => l.Length) * fontSize * 0.6f, lines.Length * fontSize * 1.2f);
        }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            // The window function runs once, right away, and the rect comes back unchanged; Unity
            // draws the window and can return a moved rect.
            func(id);
            return clientRect;
        }

        /// <summary>
        /// The text is recorded for the host and nothing is drawn.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Engine.guiLabels.Add(text);
    }
}
