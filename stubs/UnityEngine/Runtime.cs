// Stand-in for Unity's engine (UnityEngine), which can't be had here: time, the application, the log,
// PlayerPrefs kept in a file, the screen and the cursor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime = 0; time = 0; frameCount = 0; timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, PSP2 = 26
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        SpanishLatin = 45
    }

    public static class Application
    {
        /// <summary>The desktop build, a Windows player, unless a test says otherwise (EngineHost.Platform).</summary>
        public static RuntimePlatform platform => EngineHost.Platform;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This stub always reports English; Unity reports the language of the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>The player's data folder, there from the start as in a Unity build.</summary>
        public static string dataPath => Directory.CreateDirectory(EngineHost.DataPath).FullName;
        /// <summary>A folder of this machine that the engine creates, as Unity does.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class Debug
    {
        static readonly Regex s_RichText = new Regex("</?(b|i|color(=[^>]*)?)>", RegexOptions.Compiled);

        static void Write(string prefix, object message)
        {
            // Rich text tags for bold, italic and color are removed before the line is written;
            // Unity's console keeps them in the message and renders them.
            string text = prefix + s_RichText.Replace(message?.ToString() ?? "Null", string.Empty);
            Console.Out.WriteLine(text);
            EngineHost.Log(text);
        }
        public static void Log(object message) => Write(string.Empty, message);
        public static void LogWarning(object message) => Write("WARNING: ", message);
        public static void LogError(object message) => Write("ERROR: ", message);
        public static void LogException(Exception e)
        {
            string where = e.StackTrace?.Split('\n')[0].Trim() ?? string.Empty;
            Write("EXCEPTION: ", e.GetType().Name + ": " + e.Message + " " + where);
        }
    }

    /// <summary>Unity's player preferences, kept in a file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) s_Values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return s_Values;
            }
        }

        internal static void Forget() => s_Values = null;

        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value ?? string.Empty;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            var lines = new List<string>();
            // Line breaks inside a stored string become spaces when the file is written, so a
            // multi-line value reads back as one line; Unity keeps the string as it was set.
            foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value.Replace("\n", " "));
            File.WriteAllLines(FilePath, lines);
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        static Color[] s_Pixels;

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        /// <summary>
        /// The preferred refresh rate is ignored and width and height change at once in this stub,
        /// while Unity uses the rate and applies the new resolution at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate = 0)
        {
            width = w; height = h; fullScreen = full;
            s_Pixels = null;
        }

        internal static Color ReadPixel(int x, int y)
        {
            if (s_Pixels == null || x < 0 || y < 0 || x >= width || y >= height) return Color.clear;
            return s_Pixels[y * width + x];
        }

        internal static void Paint(int x, int y, int w, int h, Color c)
        {
            if (s_Pixels == null) s_Pixels = new Color[width * height];
            for (int j = Math.Max(0, y); j < Math.Min(height, y + h); j++)
                for (int i = Math.Max(0, x); i < Math.Min(width, x + w); i++)
                    s_Pixels[j * width + i] = c;
        }

        internal static void Reset()
        {
            width = 1920; height = 1080; fullScreen = true; s_Pixels = null;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
