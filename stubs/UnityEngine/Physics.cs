// Stands in for UnityEngine's physics: raycasts against box colliders and trigger enter/exit of boxes; nothing is simulated.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal bool live { get { return this && enabled && gameObject.activeInHierarchy; } }

        // The Rigidbody on this object or the nearest parent, as Unity attaches a collider to it.
        internal Rigidbody body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) { return r; } }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // Every box made, so that a query need not walk the scene (those under the inactive asset root are not live).
        internal static readonly List<BoxCollider> made = new List<BoxCollider>();

        public BoxCollider() { made.Add(this); }

        // World centre, axes and half sizes: the box turned by the object's rotation and scaled by its lossy scale.
        internal void world(out Vector3 c, out Vector3[] axes, out float[] half)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.position + r * new Vector3(s.x * center.x, s.y * center.y, s.z * center.z);
            axes = new Vector3[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            half = new float[] { Mathf.Abs(s.x * size.x) / 2f, Mathf.Abs(s.y * size.y) / 2f, Mathf.Abs(s.z * size.z) / 2f };
        }
    }

    public class Rigidbody : Component { }

    public class Collision
    {
        public GameObject gameObject { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        static readonly List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
        static readonly Dictionary<Type, MethodInfo[]> handlers = new Dictionary<Type, MethodInfo[]>();

        static List<BoxCollider> boxes()
        {
            List<BoxCollider> list = new List<BoxCollider>();
            BoxCollider.made.RemoveAll(b => !b);
            foreach (BoxCollider b in BoxCollider.made) { if (b.live) { list.Add(b); } }
            return list;
        }

        // The nearest box of a masked layer that the ray enters within maxDistance; triggers are hit too (Unity's default), and
        // a box the ray starts inside is not.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = Vector3.Normalize(direction);
            if (dir.sqrMagnitude == 0f) { return false; }
            bool found = false;
            foreach (BoxCollider b in boxes())
            {
                if (((1 << b.gameObject.layer) & layerMask) == 0) { continue; }
                Vector3 c, normal = Vector3.zero;
                Vector3[] axes;
                float[] half;
                b.world(out c, out axes, out half);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float s = Vector3.Dot(axes[i], origin - c), f = Vector3.Dot(axes[i], dir);
                    if (Math.Abs(f) < 1e-9f) { miss = Math.Abs(s) > half[i]; continue; }
                    float t1 = (-half[i] - s) / f, t2 = (half[i] - s) / f;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                    if (t1 > near) { near = t1; normal = f > 0f ? axes[i] * -1f : axes[i]; }
                    if (t2 < far) { far = t2; }
                    miss = near > far;
                }
                if (miss || near < 0f || near > maxDistance || (found && near >= hitInfo.distance)) { continue; }
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * near, normal = normal, distance = near, collider = b };
            }
            return found;
        }

        // Separating-axis test of two oriented boxes.
        static bool overlap(BoxCollider a, BoxCollider b)
        {
            Vector3 ca, cb;
            Vector3[] ua, ub;
            float[] ea, eb;
            a.world(out ca, out ua, out ea);
            b.world(out cb, out ub, out eb);
            List<Vector3> tests = new List<Vector3>(ua);
            tests.AddRange(ub);
            foreach (Vector3 u in ua) { foreach (Vector3 v in ub) { Vector3 x = Vector3.Cross(u, v); if (x.sqrMagnitude > 1e-10f) { tests.Add(x); } } }
            foreach (Vector3 l in tests)
            {
                float ra = 0f, rb = 0f;
                for (int i = 0; i < 3; i++) { ra += Math.Abs(Vector3.Dot(ua[i], l)) * ea[i]; rb += Math.Abs(Vector3.Dot(ub[i], l)) * eb[i]; }
                if (Math.Abs(Vector3.Dot(cb - ca, l)) > ra + rb) { return false; }
            }
            return true;
        }

        // Called by EngineLoop after each FixedUpdate: a collider with a Rigidbody and a trigger box (one of them a trigger) that
        // begin to overlap get OnTriggerEnter, and OnTriggerExit when they part. As in Unity, a pair ends without OnTriggerExit
        // when either side is disabled, deactivated or destroyed.
        internal static void step()
        {
            List<BoxCollider> all = boxes();
            List<(Collider, Collider)> now = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                Rigidbody body = all[i].body;
                if (body == null) { continue; }
                for (int j = 0; j < all.Count; j++)
                {
                    Rigidbody other = all[j].body;
                    if (ReferenceEquals(other, body) || (other != null && j < i) || !(all[i].isTrigger || all[j].isTrigger)) { continue; }
                    if (overlap(all[i], all[j])) { now.Add((all[i], all[j])); }
                }
            }
            (Collider, Collider)[] before = touching.ToArray();
            touching.Clear();
            touching.AddRange(now);
            foreach ((Collider, Collider) p in before)
            {
                if (!now.Contains(p) && p.Item1.live && p.Item2.live) { notify(p, 1); }
            }
            foreach ((Collider, Collider) p in now)
            {
                if (Array.IndexOf(before, p) < 0) { notify(p, 0); }
            }
        }

        // Each side's object, and its Rigidbody's object when that is another, hears of the other side's collider.
        static void notify((Collider, Collider) p, int exit)
        {
            send(p.Item1, p.Item2, exit);
            send(p.Item2, p.Item1, exit);
        }

        static void send(Collider self, Collider other, int exit)
        {
            Rigidbody body = self.body;
            send(self.gameObject, other, exit);
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) { send(body.gameObject, other, exit); }
        }

        // Unity sends trigger messages to disabled behaviours as well.
        static void send(GameObject g, Collider other, int exit)
        {
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (!b) { continue; }
                MethodInfo[] m;
                if (!handlers.TryGetValue(b.GetType(), out m))
                {
                    m = new MethodInfo[] { MonoBehaviour.find(b.GetType(), "OnTriggerEnter", 1), MonoBehaviour.find(b.GetType(), "OnTriggerExit", 1) };
                    handlers[b.GetType()] = m;
                }
                if (m[exit] != null) { b.call(m[exit], m[exit].GetParameters().Length == 0 ? null : new object[] { other }); }
            }
        }
    }

    public struct LayerMask
    {
        // The project's own layers, from its settings.
        static readonly Dictionary<string, string> layers = Resources.ProjectSettings("layer");

        public int value;

        public static int NameToLayer(string layerName)
        {
            string layer;
            // Unity's built-in layer.
            if (layerName == "Default") { return 0; }
            return layers.TryGetValue(layerName, out layer) ? int.Parse(layer) : -1;
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
    }
}
