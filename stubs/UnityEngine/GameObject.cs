// Stand-in for the Unity engine API: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelf_ = true;
        internal bool asset;
        internal bool dontDestroy;
        readonly Transform tr;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            comps.Add(tr);
            Engine.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelf_; } }

        public bool activeInHierarchy
        {
            get {
                for (GameObject g = this; ; ) {
                    if (!g.activeSelf_ || g.destroyed) return false;
                    Transform p = g.tr.parentT;
                    if (p == null) return !g.asset;
                    g = p.go;
                }
            }
        }

        // Active along the parent chain; unlike activeInHierarchy this holds inside prefabs too, for component searches.
        internal bool ActiveChain
        {
            get {
                for (GameObject g = this; g != null; g = g.tr.parentT?.go) if (!g.activeSelf_) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            Engine.Refresh(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Engine.Register(c);
            Engine.Sync(c, activeInHierarchy);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            if (!ActiveChain) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in tr.children) {
                c = child.go.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || ActiveChain) Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeSelf_) return;
            foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in tr.children) child.go.Collect(list, includeInactive);
        }

        public void SampleAnimation(AnimationClip clip, float time)
        {
            // Placeholder clips carry no curves, so sampling leaves the pose as it is.
        }

        public static GameObject Find(string name)
        {
            // Names are compared whole, so "Parent/Child" matches only an object literally named
            // that, while Unity's Find reads slashes as a path through the hierarchy.
            foreach (GameObject g in Engine.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            g.AddComponent<MeshRenderer>();
            switch (type) {
                case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
            }
            return g;
        }

        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }
}
