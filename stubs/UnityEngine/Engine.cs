// Stand-in for the Unity engine API: the player loop (messages, activation, destroys, frames, scenes).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Renderer> renderers = new List<Renderer>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool loading;
        internal static string currentScene = "";
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;

        internal sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
            internal MethodInfo TriggerEnter, TriggerStay, TriggerExit, Visible, Invisible;
        }

        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> lookupCache = new Dictionary<(Type, string, Type), MethodInfo>();

        // The most-derived declaration wins, whatever its access level.
        internal static MethodInfo Lookup(Type type, string name, Type arg)
        {
            var key = (type, name, arg);
            MethodInfo m;
            if (lookupCache.TryGetValue(key, out m)) return m;
            Type[] sig = arg == null ? Type.EmptyTypes : new[] { arg };
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
            }
            lookupCache[key] = m;
            return m;
        }

        internal static Messages Of(Type t)
        {
            Messages m;
            if (messageCache.TryGetValue(t, out m)) return m;
            m = new Messages {
                Awake = Lookup(t, "Awake", null), OnEnable = Lookup(t, "OnEnable", null), Start = Lookup(t, "Start", null),
                Update = Lookup(t, "Update", null), LateUpdate = Lookup(t, "LateUpdate", null),
                OnDisable = Lookup(t, "OnDisable", null), OnDestroy = Lookup(t, "OnDestroy", null),
                TriggerEnter = Lookup(t, "OnTriggerEnter", typeof(Collider)), TriggerStay = Lookup(t, "OnTriggerStay", typeof(Collider)),
                TriggerExit = Lookup(t, "OnTriggerExit", typeof(Collider)),
                Visible = Lookup(t, "OnBecameVisible", null), Invisible = Lookup(t, "OnBecameInvisible", null)
            };
            messageCache[t] = m;
            return m;
        }

        static readonly object[] noArgs = new object[0];

        internal static void Call(MonoBehaviour b, MethodInfo m, object arg = null)
        {
            if (m == null) return;
            try {
                m.Invoke(b, arg == null ? noArgs : new[] { arg });
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int cut = trace.IndexOf("   at InvokeStub_");
            if (cut < 0) cut = trace.IndexOf("   at System.Reflection.");
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + (cut < 0 ? trace : trace.Substring(0, cut)).TrimEnd());
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Renderer r) renderers.Add(r);
            else if (c is Camera cam) cameras.Add(cam);
        }

        // Brings a component's messages in line with its object's active state; safe to call repeatedly.
        internal static void Sync(Component c, bool active)
        {
            if (loading || c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (active && !c.awoken) {
                c.awoken = true;
                if (mb != null) Call(mb, Of(mb.GetType()).Awake);
                if (c.destroyed) return;
                active = c.go.activeInHierarchy;
            }
            if (!c.awoken) return;
            bool on = active && (!(c is Behaviour be) || be.enabledFlag);
            if (on && !c.enabledCalled) {
                c.enabledCalled = true;
                if (mb != null) Call(mb, Of(mb.GetType()).OnEnable);
                else c.EngineEnable();
            } else if (!on && c.enabledCalled) {
                c.enabledCalled = false;
                if (mb != null) Call(mb, Of(mb.GetType()).OnDisable);
                else c.EngineDisable();
            }
            if (!active && mb != null) mb.StopAllCoroutines();
        }

        internal static void Refresh(GameObject g)
        {
            if (loading || g.destroyed) return;
            for (int i = 0; i < g.comps.Count; i++) {
                Component c = g.comps[i];
                Sync(c, g.activeInHierarchy);
            }
            foreach (Transform child in g.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void DestroyGameObject(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) {
                g.activeSelf_ = false;
                Refresh(g);
            }
            DestroyTree(g);
            Transform t = g.transform;
            if (t.parentT != null) t.parentT.children.Remove(t);
            t.parentT = null;
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToArray()) DestroyTree(child.gameObject);
            // As in Unity, every OnDestroy of the object still finds its sibling components.
            foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && c.awoken) Call(mb, Of(mb.GetType()).OnDestroy);
            foreach (Component c in g.comps) c.destroyed = true;
            g.destroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            // Destroying a Transform here destroys its whole GameObject, while Unity refuses, logs
            // an error and leaves the object in place.
            if (c is Transform) { DestroyGameObject(c.go); return; }
            if (c.enabledCalled) {
                c.enabledCalled = false;
                if (c is MonoBehaviour mb) Call(mb, Of(mb.GetType()).OnDisable);
                else c.EngineDisable();
            }
            if (c is MonoBehaviour m) {
                m.StopAllCoroutines();
                if (c.awoken) Call(m, Of(m.GetType()).OnDestroy);
            }
            c.destroyed = true;
            c.go.comps.Remove(c);
        }

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (GameObject g in objects) {
                if (g.destroyed || g.transform.root.gameObject.asset) continue;
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) result.Add(g);
                foreach (Component c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) result.Add(c);
            }
            return result.ToArray();
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.awoken && b.go.activeInHierarchy; }

        /// <summary>
        /// Each call advances time by one fixed step and runs the trigger pass once, before Start
        /// and Update; this Frame has no separate fixed-timestep loop like the one Unity runs for
        /// physics and FixedUpdate.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance(EngineDriver.FrameTime);
            Input.BeginFrame();
            Physics.TriggerPass();
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour b in list) {
                if (!b.started && Runs(b)) {
                    b.started = true;
                    Call(b, Of(b.GetType()).Start);
                }
            }
            foreach (MonoBehaviour b in list) if (b.started && Runs(b)) Call(b, Of(b.GetType()).Update);
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
                else if (co.Ready()) co.Step();
            }
            coroutines.RemoveAll(co => co.done);
            foreach (MonoBehaviour b in list) if (b.started && Runs(b)) Call(b, Of(b.GetType()).LateUpdate);
            while (pendingDestroy.Count > 0) {
                Object[] doomed = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in doomed) Object.DestroyImmediate(o);
            }
            Renderer.VisibilityPass();
            if (pendingAsync != null) {
                // Progress climbs a fixed 0.3 a frame and stops at 0.9 (0.3, 0.6, 0.9), so with
                // allowSceneActivation set the scene loads on the third frame whatever its size;
                // Unity's progress follows the real loading work.
                pendingAsync.progress = Mathf.Min(0.9f, pendingAsync.progress + 0.3f);
                if (pendingAsync.progress >= 0.9f && pendingAsync.allowSceneActivation) {
                    AsyncOperation op = pendingAsync;
                    pendingAsync = null;
                    pendingScene = null;
                    Load(op.scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingScene != null) {
                string s = pendingScene;
                pendingScene = null;
                Load(s);
            }
            Compact();
        }

        internal static void Compact()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            renderers.RemoveAll(r => r.destroyed);
            cameras.RemoveAll(c => c.destroyed);
        }

        internal static void Load(string name)
        {
            Action build;
            // A scene exists here only once EngineDriver.RegisterScene has stored a build action
            // under its name; Unity finds scenes in its build settings instead.
            if (!scenes.TryGetValue(name, out build)) {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
                return;
            }
            foreach (GameObject g in objects.ToArray()) {
                if (!g.destroyed && g.transform.parentT == null && !g.dontDestroy && !g.asset) DestroyGameObject(g);
            }
            objects.RemoveAll(g => g.destroyed || g.transform.root.gameObject.asset);
            Compact();
            currentScene = name;
            loading = true;
            try {
                build();
            } finally {
                loading = false;
            }
            foreach (GameObject g in objects.ToArray()) if (g.transform.parentT == null) Refresh(g);
        }
    }
}
