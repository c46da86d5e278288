// Stand-in for UnityEngine.Transform and RectTransform: parent and children, local pose, and the world pose composed from the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return m_parent; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        // Looks among the direct children, or along a path of names "a/b".
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children) { if (c.name == part) { found = c; break; } }
                if (found == null) { return null; }
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_children.Count; i++) { yield return m_children[i]; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * scale(m_parent.lossyScale, localPosition); }
            set
            {
                if (m_parent == null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), s = m_parent.lossyScale;
                localPosition = new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        /// <summary>
        /// Internal here, where Unity's lossyScale is public; it multiplies the local scales up the
        /// chain, axis by axis.
        /// </summary>
        internal Vector3 lossyScale { get { return m_parent == null ? localScale : scale(m_parent.lossyScale, localScale); } }

        static Vector3 scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            attach(parent, worldPositionStays);
            gameObject.refreshTree();
        }

        internal void attach(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, s = lossyScale;
            Quaternion rot = rotation;
            if (m_parent != null) { m_parent.m_children.Remove(this); }
            m_parent = p;
            if (p != null) { p.m_children.Add(this); }
            if (!worldPositionStays) { return; }
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
        }

        internal RectTransform toRect()
        {
            RectTransform r = new RectTransform();
            r.m_gameObject = m_gameObject;
            r.localPosition = localPosition;
            r.localRotation = localRotation;
            r.localScale = localScale;
            r.m_parent = m_parent;
            r.m_children = m_children;
            if (m_parent != null) { m_parent.m_children[m_parent.m_children.IndexOf(this)] = r; }
            foreach (Transform c in m_children) { c.m_parent = r; }
            m_destroyed = true;
            return r;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// These are plain stored values that move nothing, where in Unity setting them changes the
        /// rect and its position.
        /// </summary>
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }
}
