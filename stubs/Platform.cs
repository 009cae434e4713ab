// The engine's stand-in (not the engine): time, a stand-in monitor, the application, saved preferences
// and JSON, with only the members that src/ and example/ call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact, unscaledTimeExact;

        public static float time { get { return (float)timeExact; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)unscaledTimeExact; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTimeExact += unscaled;
            // Unlike the engine, the step is not capped by a maximum delta time, so one long
            // Advance adds its whole length, scaled, to time.
            deltaTime = unscaled * timeScale;
            timeExact += deltaTime;
        }

        internal static void Reset()
        {
            timeExact = unscaledTimeExact = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

    public struct Resolution
    {
        public int width, height;
    }

    /// <summary>A stand-in monitor of 1920×1080 that records what SetResolution asks for.</summary>
    public static class Screen
    {
        public static Resolution[] resolutions
        {
            get
            {
                // This is a fixed list of six sizes, widest first, whatever the host's display is,
                // while the engine reports the modes of the real monitor.
                return new[] { Res(1920, 1080), Res(1600, 900), Res(1366, 768), Res(1280, 720), Res(1024, 768), Res(640, 480) };
            }
        }

        public static Resolution currentResolution { get { return Res(1920, 1080); } }
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; private set; }

        /// <summary>
        /// The new size shows in width and height at once, and no window is resized; the engine
        /// applies a change at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }

        static Resolution Res(int w, int h) { return new Resolution { width = w, height = h }; }

        internal static void Reset() { SetResolution(1920, 1080, FullScreenMode.FullScreenWindow); }

        static Screen() { Reset(); }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting, and the process keeps running after it, unlike the engine's
        /// Quit, which ends the application.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }

        internal static void Reset()
        {
            quitting = null;
            targetFrameRate = -1;
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The value is only stored, and nothing here paces frames by it as the engine does.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>
    /// Kept in the JSON file that PLAYERPREFS_FILE names, else playerprefs.json in the current directory:
    /// read at first use, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                return string.IsNullOrEmpty(p) ? "playerprefs.json" : p;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        /// <summary>
        /// Only this writes the file, while the engine also saves preferences on a normal quit,
        /// which Quit here does not do.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>Drops what was read, so the next use reads the file again, as a new start does.</summary>
        internal static void Forget() { values = null; }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties as well as public fields, and it leaves out
        /// private fields marked SerializeField; the engine's JsonUtility writes fields only, those
        /// included.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), Options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, Options); }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }

    /// <summary>Fades and blocks a panel's input; all on by default.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}
