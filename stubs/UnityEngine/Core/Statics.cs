// Engine stand-in (UnityEngine): Time (simulated by the loop), Debug (writes to Engine.LogWriter),
// Application, Cursor, Screen and PlayerPrefs (kept in PlayerPrefs.json in the data folder, so they last
// from one run to the next).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_delta, s_fixedTime, s_unscaledTime, s_unscaledDelta;
        static float s_timeScale = 1f, s_fixedDelta = 0.02f;

        public static float time => Loop.InFixed ? s_fixedTime : s_time;
        public static float deltaTime => Loop.InFixed ? s_fixedDelta : s_delta;
        public static float fixedDeltaTime { get => s_fixedDelta; set => s_fixedDelta = Math.Max(value, 0.0001f); }
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(value, 0f); }
        public static float unscaledTime => s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDelta;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            // Every frame advances by the fixed Engine.FrameDelta of 1/60 s, however long the
            // frame really took; Unity measures the elapsed real time.
            s_unscaledDelta = Engine.FrameDelta;
            s_unscaledTime += s_unscaledDelta;
            s_delta = Math.Min(s_unscaledDelta, maximumDeltaTime) * s_timeScale;
            s_time += s_delta;
        }

        internal static void Reset()
        {
            s_time = s_delta = s_fixedTime = s_unscaledTime = s_unscaledDelta = 0f;
            s_timeScale = 1f;
            s_fixedDelta = 0.02f;
            maximumDeltaTime = 1f / 3f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        static void Write(string prefix, object message)
        {
            var w = Engine.LogWriter;
            if (w == null) return;
            lock (w) w.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);

        // Lines drawn for the editor's scene view: nothing to show here.
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public static class Application
    {
        internal static bool s_quitSent;

        public static string dataPath
        {
            get
            {
                if (!string.IsNullOrEmpty(Engine.DataPath)) return Engine.DataPath;
                string env = Environment.GetEnvironmentVariable("PRINELIX_DATA");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location) ?? ".", "Data");
            }
        }

        public static event Action quitting;
        internal static void Reset() { s_quitSent = false; quitting = null; }

        // At the end of the frame that asked to quit: OnApplicationQuit on the scripts, then quitting.
        internal static void SendQuit()
        {
            if (s_quitSent) return;
            s_quitSent = true;
            Loop.SendAll("OnApplicationQuit", b => true);
            try { quitting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed, and height can be set; Unity's Screen.width and height report the
        /// current window and have no public setter.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; set; } = 1080;
    }

    // The stand-in's device: a shader model 5.0 class machine.
    public static class SystemInfo
    {
        public static int graphicsShaderLevel => 50;
    }

    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.dataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Read() =>
            File.Exists(FilePath) ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();

        /// <summary>
        /// Each call reads and rewrites the whole file at once; Unity keeps changes in memory and
        /// writes them out on PlayerPrefs.Save or at quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out int i) ? i : defaultValue;
    }
}
