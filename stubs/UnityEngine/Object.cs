// Stand-in for UnityEngine.Object: name, Unity's null test of a destroyed object, Destroy at the end of the frame, Instantiate as a deep copy.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed, m_pendingDestroy;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.name : m_name; }
            set { Component c = this as Component; if (c != null) { c.gameObject.name = value; } else { m_name = value; } }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj)
        {
            if (obj && !obj.m_pendingDestroy) { obj.m_pendingDestroy = true; EngineLoop.pendingDestroy.Add(obj); }
        }

        public static void DestroyImmediate(Object obj) { if (obj) { destroyNow(obj); } }

        /// <summary>
        /// A Transform passed here is only marked destroyed, and its GameObject and the other
        /// components stay. Unity refuses to destroy a Transform: it logs an error and leaves it
        /// alone.
        /// </summary>
        internal static void destroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null) { go.transform.attach(null, false); destroyTree(go); }
            else if (obj is Component) { destroyComponent((Component)obj); }
            else { obj.m_destroyed = true; }
        }

        static void destroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) { destroyComponent(c); }
            foreach (Transform child in go.transform.m_children.ToArray()) { destroyTree(child.gameObject); }
            go.m_destroyed = true;
        }

        static void destroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) { b.destroyed(); }
            c.m_destroyed = true;
            if (!(c is Transform)) { c.gameObject.components.Remove(c); }
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)clone(original, null, true, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)clone(original, parent, false, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)clone(original, parent, false, position, rotation);
        }

        // Copies the hierarchy of original's GameObject, then places it (world pose of the original, local pose under parent, or the
        // given world pose) before Awake and OnEnable run on what is active.
        static Object clone(Object original, Transform parent, bool keepWorldPose, Vector3? position, Quaternion? rotation)
        {
            if (!original) { throw new ArgumentException("The Object you want to instantiate is null."); }
            // An original that is neither a GameObject nor a Component makes this cast throw
            // InvalidCastException. Unity copies such an object, such as a ScriptableObject or a
            // Material, on its own.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = copyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) { SerializedData.CopyFields(pair.Key, pair.Value, map); }
            }
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            t.attach(parent, false);
            if (keepWorldPose) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            copy.refreshTree();
            return map[original];
        }

        static GameObject copyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name);
            g.tag = source.tag;
            g.layer = source.layer;
            g.m_activeSelf = source.m_activeSelf;
            if (source.transform is RectTransform) { g.AddComponent<RectTransform>(); }
            map[source] = g;
            foreach (Component c in source.components)
            {
                Component n = c is Transform ? g.transform : g.attach((Component)SerializedData.NewInstance(c.GetType()));
                if (n is Behaviour) { ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled; }
                map[c] = n;
            }
            foreach (Transform child in source.transform.m_children) { copyTree(child.gameObject, map).transform.attach(g.transform, false); }
            return g;
        }
    }
}
