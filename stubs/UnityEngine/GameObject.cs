// Stand-in for UnityEngine.GameObject: active state through the hierarchy, tag, layer and
// components; adding a component or activating an object sends Awake/OnEnable as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_Building;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool building)
        {
            this.name = name;
            m_Building = building;
            m_Transform = new Transform();
            Attach(m_Transform);
            s_All.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept; Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && !m_Building && m_ActiveSelf &&
            (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string compares here; Unity raises an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t) { t.Replace(m_Transform); m_Components[m_Components.IndexOf(m_Transform)] = m_Transform = t; t.m_GameObject = this; return t; }
            Attach(c);
            if (activeInHierarchy) EngineLoop.Activate(c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            if (!value && was) DeactivateTree();
            m_ActiveSelf = value;
            if (value && activeInHierarchy) ActivateTree();
        }

        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in m_Components.ToArray()) EngineLoop.Activate(c);
            foreach (var child in m_Transform.Children.ToArray()) child.gameObject.ActivateTree();
        }

        internal void DeactivateTree()
        {
            if (!activeInHierarchy) return;
            foreach (var c in m_Components.ToArray()) EngineLoop.Deactivate(c, true);
            foreach (var child in m_Transform.Children.ToArray()) child.gameObject.DeactivateTree();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            DeactivateTree();
            foreach (var child in m_Transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in m_Components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            m_Transform.SetParent(null, false);
            s_All.Remove(this);
            base.DestroyNow();
            m_Transform.m_Destroyed = true;
        }

        public T GetComponent<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_Transform.Children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name) =>
            s_All.FirstOrDefault(g => g.activeInHierarchy && (g.name == name || (name.Contains("/") && PathOf(g).EndsWith(name))));
        static string PathOf(GameObject g) => g.m_Transform.parent == null ? "/" + g.name : PathOf(g.m_Transform.parent.gameObject) + "/" + g.name;
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => s_All.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }
}
