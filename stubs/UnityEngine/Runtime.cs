// Stand-in for the Unity engine API: Time, Input, Screen, Application, PlayerPrefs, Debug, QualitySettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Every clock, realtimeSinceStartup included, moves by the simulated frameTime passed in,
        /// not by the wall clock as Unity's realtimeSinceStartup does; only deltaTime and time are
        /// scaled by timeScale.
        /// </summary>
        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
        }

        internal static void Clear()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public float deltaTime { get; internal set; }
        public int tapCount { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public struct AccelerationEvent
    {
        public Vector3 acceleration { get; internal set; }
        public float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        internal static bool beganPending, endPending;
        internal static Vector2 fingerPos;
        internal static Vector3 acc = new Vector3(0f, 0f, -1f);
        internal static bool touchActive;
        static Vector2 lastPos;
        static Touch[] current = new Touch[0];
        static Vector3 mouse;

        internal static void BeginFrame()
        {
            HashSet<KeyCode> t = before;
            before = now;
            now = t;
            now.Clear();
            now.UnionWith(held);
            now.UnionWith(pressed);
            pressed.Clear();

            TouchPhase phase;
            if (touchActive) {
                if (!endPending) phase = fingerPos == lastPos ? TouchPhase.Stationary : TouchPhase.Moved;
                else { phase = TouchPhase.Ended; touchActive = endPending = false; }
            } else if (beganPending) {
                phase = TouchPhase.Began;
                touchActive = true;
                beganPending = false;
                lastPos = fingerPos;
            } else {
                current = new Touch[0];
                return;
            }
            current = new[] { new Touch { fingerId = 0, position = fingerPos, deltaPosition = fingerPos - lastPos, deltaTime = Time.deltaTime, tapCount = 1, phase = phase } };
            lastPos = fingerPos;
            mouse = new Vector3(fingerPos.x, fingerPos.y, 0f);
        }

        internal static void Clear()
        {
            held.Clear(); pressed.Clear(); now.Clear(); before.Clear();
            beganPending = endPending = touchActive = false;
            current = new Touch[0];
            mouse = Vector3.zero;
            acc = new Vector3(0f, 0f, -1f);
        }

        /// <summary>
        /// Knows only arrow, space, escape, return or enter, and single-letter or single-digit
        /// names; names Unity also accepts, such as "left shift", throw here.
        /// </summary>
        static KeyCode Code(string name)
        {
            switch (name) {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
            }
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKey(KeyCode key) { return now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Code(name)); }

        /// <summary>
        /// Keyboard axes jump straight between -1, 0 and 1 with no smoothing, unlike Unity's
        /// default axes, and opposite keys held together give 0; Mouse X and Y come from the
        /// simulated touch's movement, so with no touch they read 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName) {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X": return current.Length > 0 ? current[0].deltaPosition.x * 0.1f : 0f;
                case "Mouse Y": return current.Length > 0 ? current[0].deltaPosition.y * 0.1f : 0f;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static int accelerationEventCount { get { return 1; } }
        public static AccelerationEvent[] accelerationEvents { get { return new[] { GetAccelerationEvent(0) }; } }
        public static AccelerationEvent GetAccelerationEvent(int index) { return new AccelerationEvent { acceleration = acc, deltaTime = Time.unscaledDeltaTime }; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 800;
        public static int height { get; internal set; } = 480;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        public static void LoadLevel(string name) { Engine.pendingScene = name; }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { scene = name };
            Engine.pendingAsync = op;
            return op;
        }

        /// <summary>
        /// Prints the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        public static void Quit()
        {
            Console.WriteLine("[Quit]");
            EngineDriver.QuitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
        internal static string path;

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void DeleteKey(string key) { values.Remove(key); }
        internal static void Clear() { values.Clear(); }

        // One line per key: type letter, tab, escaped key, tab, escaped value.
        public static void Save()
        {
            // With no path set nothing is written, whereas Unity's Save always stores the values.
            if (string.IsNullOrEmpty(path)) return;
            var sb = new StringBuilder();
            foreach (var kv in values) {
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(kv.Value is int ? 'i' : kv.Value is float ? 'f' : 's').Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        internal static void Load()
        {
            values.Clear();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path)) {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                else values[key] = v;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false, unlike Unity, where this is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogException(Exception exception) { Engine.Report(exception); }

        public static void LogError(object message)
        {
            // Besides printing, and unlike Unity, each message is collected in
            // EngineDriver.Errors, with a null message stored as "Null".
            EngineDriver.Errors.Add(message == null ? "Null" : message.ToString());
            Console.WriteLine("Error: " + message);
        }
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 40f;
    }
}
