// Stand-in for UnityEngine.Object and ScriptableObject: names, fake null after Destroy, deferred
// destruction, Instantiate (clones a hierarchy and remaps inner references), Find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId;
        /// <summary>
        /// IDs count up from 1 for every object made in this process, so they are always positive;
        /// Unity gives objects created at runtime negative instance IDs.
        /// </summary>
        readonly int m_Id = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_Id;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.m_Components)
                    if (c is T t && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled)) list.Add(t);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Clone(original, parent, true, position, rotation);

        static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopySerializedFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy as T;
            }
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) throw new ArgumentException("Cannot instantiate " + original.GetType());
            var map = new Dictionary<object, object>();
            var root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldSpace);
            if (position.HasValue) root.transform.SetPositionAndRotation(position.Value, rotation.Value);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopySerializedFields(c, pair.Value, map);
            root.m_Building = false;
            root.ActivateTree();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            if (src.transform is RectTransform srt)
            {
                var rt = (RectTransform)go.AddComponent(typeof(RectTransform));
                (rt.sizeDelta, rt.pivot) = (srt.sizeDelta, srt.pivot);
            }
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
            {
                var cgo = CloneTree(child.gameObject, map);
                cgo.m_Building = false;
                cgo.transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) &&
            !typeof(Delegate).IsAssignableFrom(f.FieldType);

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopySerializedFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in AllFields(src.GetType()))
                if (IsSerialized(f))
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 10) return v;
            var t = v.GetType();
            // A boxed struct comes back unchanged, so a reference to a cloned hierarchy member
            // held inside a serializable struct still points at the original; Unity points such a
            // reference at the copy.
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CloneValue(e, map, depth + 1));
                return nl;
            }
            // An instance of a class without [Serializable] is handed to the clone as the same
            // reference; Unity does not serialize such fields, so its copy keeps whatever its own
            // construction gave.
            if (!t.IsSerializable && t.Namespace != "UnityEngine.Events") return v;
            var copy = Activator.CreateInstance(t, true);
            foreach (var f in AllFields(t))
                if (!f.IsStatic && !f.IsNotSerialized)
                    f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            EngineLoop.CallMessage(so, "Awake");
            EngineLoop.CallMessage(so, "OnEnable");
            return so;
        }
    }
}
