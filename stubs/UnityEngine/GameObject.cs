// Stand-in for UnityEngine.GameObject: active state, tag, and its components (a Transform first).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_activeSelf = true;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = (Transform)attach(new Transform());
            EngineLoop.objects.Add(this);
            foreach (Type t in components) { AddComponent(t); }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get { Transform p = m_transform.m_parent; return m_activeSelf && !m_destroyed && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) { return; }
            m_activeSelf = value;
            refreshTree();
        }

        /// <summary>
        /// Only compares the strings here; Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>()
        {
            foreach (Component c in components) { if (c is T) { return (T)(object)c; } }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) { if (type.IsInstanceOfType(c)) { return c; } }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) { return; }
            foreach (Component c in g.components) { if (c is T) { list.Add((T)(object)c); } }
            foreach (Transform child in g.m_transform.m_children) { collect(child.gameObject, includeInactive, list); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // A RectTransform takes the place of the Transform, keeping its pose, parent and children.
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_transform is RectTransform)) { m_transform = m_transform.toRect(); components[0] = m_transform; }
                return m_transform;
            }
            // Any component type is attached here, even a second Transform, which Unity refuses
            // with an error and a null result.
            Component c = attach((Component)SerializedData.NewInstance(componentType));
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) { b.refresh(); }
            return c;
        }

        internal Component attach(Component c)
        {
            c.m_gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour) { EngineLoop.behaviours.Add((MonoBehaviour)c); }
            return c;
        }

        // Brings the messages of this object and its children in line with their active state (Awake, OnEnable, OnDisable).
        internal void refreshTree()
        {
            foreach (Component c in components.ToArray()) { if (c is MonoBehaviour) { ((MonoBehaviour)c).refresh(); } }
            foreach (Transform child in m_transform.m_children.ToArray()) { child.gameObject.refreshTree(); }
        }
    }
}
