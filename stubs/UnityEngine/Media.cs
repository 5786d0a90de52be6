// Stand-in for the Unity engine API: legacy Animation, ParticleSystem and audio, keeping play state against clip lengths and time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal float clipLength;
        public float length { get { return clipLength; } }
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        readonly Animation owner;
        internal bool playing;
        float baseTime, baseClock;

        internal AnimationState(Animation owner, string name, AnimationClip clip)
        {
            this.owner = owner;
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
        public bool enabled { get { Tick(); return playing; } set { if (value) Begin(); else playing = false; } }

        public float time
        {
            get { Tick(); return playing ? baseTime + (Time.time - baseClock) * speed : baseTime; }
            set { baseTime = value; baseClock = Time.time; }
        }

        WrapMode Mode
        {
            get { return wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode; }
        }

        void Tick()
        {
            if (!playing) return;
            WrapMode m = Mode;
            if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return;
            if (baseTime + (Time.time - baseClock) * speed >= length) {
                playing = false;
                baseTime = 0f;
            }
        }

        internal void Begin()
        {
            Tick();
            if (playing) return;
            playing = true;
            baseClock = Time.time;
        }

        internal void Halt()
        {
            playing = false;
            baseTime = 0f;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public AnimationCullingType cullingType;
        AnimationClip[] clips = new AnimationClip[0];
        string[] clipNames = new string[0];
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public void AddClip(AnimationClip newClip, string newName)
        {
            int n = clips.Length;
            System.Array.Resize(ref clips, n + 1);
            System.Array.Resize(ref clipNames, n + 1);
            clips[n] = newClip;
            clipNames[n] = newName;
            states.Remove(newName);
            if (clip == null) clip = newClip;
        }

        public AnimationState this[string name]
        {
            get {
                AnimationState s;
                if (states.TryGetValue(name, out s)) return s;
                AnimationClip found = null;
                for (int i = 0; i < clips.Length; i++) if (clipNames[i] == name) found = clips[i];
                if (found == null && clip != null && clip.name == name) found = clip;
                if (found == null) return null;
                return states[name] = new AnimationState(this, name, found);
            }
        }

        public IEnumerator GetEnumerator()
        {
            var all = new List<AnimationState>();
            for (int i = 0; i < clipNames.Length; i++) all.Add(this[clipNames[i]]);
            if (clip != null && System.Array.IndexOf(clipNames, clip.name) < 0) all.Add(this[clip.name]);
            return all.GetEnumerator();
        }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            // Every other state that has been looked up is halted, whatever its layer, because
            // this stub has no layers; Unity's Play, in its default StopSameLayer mode, stops only
            // the animations in the same layer.
            foreach (AnimationState other in states.Values) if (other != s) other.Halt();
            s.Begin();
            return true;
        }

        /// <summary>
        /// This switches at once, exactly as Play does, with no blending; Unity's CrossFade fades
        /// the named animation in and the others out over a fade length, 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop() { foreach (AnimationState s in states.Values) s.Halt(); }

        public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0f; }

        public bool isPlaying
        {
            get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; }
        }

        internal override void EngineEnable() { if (playAutomatically && clip != null) Play(); }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;
        public Color startColor = new Color(1f, 1f, 1f, 1f);
        public bool loop = true;
        public bool playOnAwake = true;
        [System.NonSerialized] internal bool playing;
        [System.NonSerialized] float startClock;

        public bool isPlaying { get { return playing && (loop || Time.time - startClock < duration + startLifetime); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren)) {
                if (p.isPlaying) continue;
                p.playing = true;
                p.startClock = Time.time;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.playing = false; }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        internal override void EngineEnable() { if (playOnAwake) Play(false); }
    }

    public class AudioClip : Object
    {
        internal float clipLength;
        public float length { get { return clipLength; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip clipRef;
        public AudioClip clip { get { return clipRef; } set { Stop(); clipRef = value; } }
        public float volume = 1f;
        public float pitch = 1f;
        public int priority = 128;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        [System.NonSerialized] internal bool playing, paused;
        [System.NonSerialized] float baseTime, baseClock;

        static float Clock { get { return Time.realtimeSinceStartup; } }

        float Current()
        {
            if (!playing || paused) return baseTime;
            float t = baseTime + (Clock - baseClock) * pitch;
            if (clip == null || t < clip.length) return t;
            if (loop && clip.length > 0f) return t % clip.length;
            playing = false;
            baseTime = 0f;
            return 0f;
        }

        public float time { get { return Current(); } set { baseTime = value; baseClock = Clock; } }
        public bool isPlaying { get { Current(); return playing && !paused; } }

        public void Play()
        {
            if (clip == null) return;
            if (playing && !paused) baseTime = 0f;
            playing = true;
            paused = false;
            baseClock = Clock;
        }

        public void Stop()
        {
            playing = paused = false;
            baseTime = 0f;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            baseTime = Current();
            paused = true;
        }

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() { Stop(); }
    }
}
