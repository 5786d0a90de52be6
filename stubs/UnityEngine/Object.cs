// Stand-in for the Unity engine API: UnityEngine.Object (ids, fake null, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = NewId();
        internal static int NewId() { return ++nextId; }
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return id; }
        internal Object Copy() { return (Object)MemberwiseClone(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an && bn;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) Engine.DestroyGameObject(go);
            else if (obj is Component c) Engine.DestroyComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object marks the root of its hierarchy, so the whole tree survives; Unity
            // applies DontDestroyOnLoad only to root GameObjects, or to components on them, and
            // logs a warning otherwise.
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, false); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static Object[] FindSceneObjectsOfType(Type type) { return Engine.FindObjects(type, true); }
    }

    // Copies a hierarchy with its components; references into the copied hierarchy point at the copies.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) {
                Object copy = original.Copy();
                copy.id = Object.NewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool wasLoading = Engine.loading;
            Engine.loading = true;
            GameObject root;
            try {
                root = CopyTree(src, null, map);
                foreach (var pair in map) {
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                }
            } finally {
                Engine.loading = wasLoading;
            }
            root.name = src.name + "(Clone)";
            if (placed) {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            Engine.Refresh(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.activeSelf_ = src.activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.hideFlags = src.hideFlags;
            Transform t = go.transform, st = src.transform;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            foreach (Component c in src.comps) {
                if (c is Transform) continue;
                map[c] = go.AddComponent(c.GetType());
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, t, map);
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            bool engine = type.Assembly == typeof(Object).Assembly;
            for (Type t = type; t != typeof(Component) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // For script types only public fields are copied, so a private field marked
                    // SerializeField keeps the value AddComponent gave it in the clone; Unity's
                    // Instantiate copies serialized private fields as well.
                    if (engine || f.IsPublic) list.Add(f);
                }
            }
            if (typeof(Behaviour).IsAssignableFrom(type) && !engine) list.Add(typeof(Behaviour).GetField("enabledFlag", BindingFlags.Instance | BindingFlags.NonPublic));
            fieldCache[type] = result = list.ToArray();
            return result;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            foreach (FieldInfo f in Fields(src.GetType())) {
                object v = f.GetValue(src);
                if (Copyable(f.FieldType, engine)) f.SetValue(dst, CopyValue(v, map, engine));
            }
        }

        static bool Copyable(Type t, bool engine)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return !engine && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            if (v is Array a) {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                return na;
            }
            if (v is IList l) {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) nl.Add(CopyValue(e, map, engine));
                return nl;
            }
            if (!Copyable(v.GetType(), engine)) return v;
            object copy = Activator.CreateInstance(v.GetType(), true);
            // Only the public fields of a nested serializable object are copied here; Unity also
            // copies the private fields marked SerializeField.
            foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(v), map, engine));
            }
            return copy;
        }
    }
}
