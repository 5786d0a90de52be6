// Stand-in for the Unity engine: what the player itself does (scenes, frames, input devices), for the host and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineDriver
    {
        /// <summary>
        /// Every frame advances time by exactly this step rather than by the wall clock as in
        /// Unity, so Run(1f) at the default 1/30 s plays 30 frames.
        /// </summary>
        public static float FrameTime = 1f / 30f;
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; internal set; }

        public static void Reset()
        {
            foreach (GameObject g in Engine.objects.ToArray()) {
                if (!g.destroyed && g.transform.parent == null) Engine.DestroyGameObject(g);
            }
            Engine.objects.Clear();
            Engine.Compact();
            Engine.coroutines.Clear();
            Engine.pendingDestroy.Clear();
            Engine.pendingScene = null;
            Engine.pendingAsync = null;
            Engine.currentScene = "";
            Time.Clear();
            Input.Clear();
            Physics.Clear();
            Social.Clear();
            PlayerPrefs.Clear();
            PlayerPrefs.path = null;
            // The screen size is whatever SetScreen last gave, 800 by 480 after a reset, not the
            // real display as in Unity.
            SetScreen(800, 480);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Errors.Clear();
            QuitRequested = false;
        }

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
        public static void LoadScene(string name) { Engine.Load(name); }
        public static string CurrentScene { get { return Engine.currentScene; } }

        public static void Frame() { Engine.Frame(); }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject g in Engine.objects.ToArray()) {
                if (!g.destroyed && !g.transform.root.gameObject.asset) yield return g;
            }
        }

        // A prefab: an inactive-in-scene root whose scripts never wake; Instantiate makes live copies.
        public static GameObject MakePrefab(string name)
        {
            var g = new GameObject(name);
            g.asset = true;
            Engine.objects.Remove(g);
            return g;
        }

        public static AnimationClip MakeClip(string name, float length) { return new AnimationClip { name = name, clipLength = length }; }
        public static AudioClip MakeAudioClip(string name, float length) { return new AudioClip { name = name, clipLength = length }; }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        public static void PressKey(KeyCode key) { Input.pressed.Add(key); }
        public static void SetKey(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }
        public static void TouchDown(Vector2 screenPos) { Input.fingerPos = screenPos; Input.beganPending = true; }
        public static void TouchMove(Vector2 screenPos) { Input.fingerPos = screenPos; }
        public static void TouchUp() { if (Input.beganPending || Input.touchActive) Input.endPending = true; }
        public static void SetAcceleration(Vector3 acc) { Input.acc = acc; }

        public static string PrefsPath
        {
            get { return PlayerPrefs.path; }
            set { PlayerPrefs.path = value; PlayerPrefs.Load(); }
        }
    }
}
