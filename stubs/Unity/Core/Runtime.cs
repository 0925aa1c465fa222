// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Screen, Random, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 60f;
        internal static double timeD, unscaledD;
        public static float timeScale { get; set; } = 1;
        public static float time => (float)timeD;
        /// <summary>
        /// Each frame lasts exactly 1/60 s times timeScale, unlike Unity, where deltaTime follows
        /// the real frame time.
        /// </summary>
        public static float deltaTime => Step * timeScale;
        public static float unscaledDeltaTime => Step;
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; timeD += deltaTime; unscaledD += Step; }
        internal static void Reset() { timeD = unscaledD = 0; frameCount = 0; timeScale = 1; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        /// <summary>
        /// The context argument is ignored and all output goes to standard error, whereas Unity
        /// uses the context to highlight the object in the Editor.
        /// </summary>
        static void Write(string kind, object message, Object context)
        {
            var line = kind == null ? $"{message}" : $"{kind}: {message}";
            Console.Error.WriteLine(line);
        }
        public static void Log(object message) => Write(null, message, null);
        public static void Log(object message, Object context) => Write(null, message, context);
        public static void LogWarning(object message) => Write("Warning", message, null);
        public static void LogWarning(object message, Object context) => Write("Warning", message, context);
        public static void LogError(object message) => Write("Error", message, null);
        public static void LogError(object message, Object context) => Write("Error", message, context);
        public static void LogException(Exception exception) => Write("Exception", exception, null);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception, context);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        static readonly string baseDir = AppContext.BaseDirectory;
        static string persistent, streaming;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath
        {
            get => persistent ??= Path.Combine(Path.GetTempPath(), "HeadlessPlayer", "persistent");
            set { persistent = value; PlayerPrefs.Reload(); }
        }
        /// <summary>
        /// Unity's persistentDataPath and streamingAssetsPath are read-only; here both can be set.
        /// </summary>
        public static string streamingAssetsPath { get => streaming ?? Path.Combine(baseDir, "StreamingAssets"); set => streaming = value; }
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        /// <summary>Asks every wantsToQuit handler; when none refuses, the player quits.</summary>
        public static void Quit() => Quit(0);
        /// <summary>
        /// exitCode is not used here, whereas Unity's player exits the process with it.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (HeadlessPlayer.HasQuit) return;
            if (wantsToQuit != null)
                foreach (Func<bool> h in wantsToQuit.GetInvocationList())
                {
                    bool ok;
                    try { ok = h(); } catch (Exception e) { Debug.LogException(e); ok = true; }
                    if (!ok) return;
                }
            HeadlessPlayer.Quit();
        }

        public static void OpenURL(string url) { lock (Console.Out) Console.Out.WriteLine($"OpenURL: {url}"); OpenedUrls.Add(url); }
        /// <summary>Addresses OpenURL was given (tests read them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static void RaiseQuitting() { try { quitting?.Invoke(); } catch (Exception e) { Debug.LogException(e); } }
        internal static void ResetState() { wantsToQuit = null; quitting = null; OpenedUrls.Clear(); }
    }


    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and follow the window; here they are fixed
        /// at 1920 by 1080 until set.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    /// <summary>Player preferences kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                try { data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogException(e); }
                return data ??= new Dictionary<string, object>();
            }
        }
        internal static void Reload() => data = null;
        /// <summary>
        /// Each Set call writes the file at once, whereas Unity writes preferences on Save or when
        /// the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void SetInt(string key, int value) { Data[key] = (long)value; Save(); }
        public static void SetFloat(string key, float value) { Data[key] = (double)value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && (v is double || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }
}
