// The stand-in's own host API (not Unity's): runs the frames that Unity's player loop would, without sleeping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // Unscaled seconds per frame.
        public static float FrameStep = 1f / 60f;
        // Raised each frame before Update; other stand-ins feed their per-frame input here.
        public static event Action OnBeforeUpdate;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frame;
        // Physics steps run so far.
        public static int FixedSteps { get; private set; }
        internal static double now; // scaled game time
        static double fixedTime;
        static GameObject assetRoot;

        // A hidden, inactive root for prefabs and assets: what lies under it is not in the scene.
        public static GameObject AssetRoot
        {
            get
            {
                if (assetRoot == null) { assetRoot = new GameObject("AssetRoot"); assetRoot.SetActive(false); }
                return assetRoot;
            }
        }

        // Every live object of the scene (not those under AssetRoot).
        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                foreach (GameObject g in objects.ToArray())
                {
                    Transform t = g.transform;
                    while (t.m_parent != null) { t = t.m_parent; }
                    if (g && !ReferenceEquals(t.gameObject, assetRoot)) { yield return g; }
                }
            }
        }

        public static void Step()
        {
            frame++;
            float dt = FrameStep * Time.timeScale;
            now += dt;
            Time.time = (float)now;
            Time.deltaTime = dt;
            foreach (MonoBehaviour b in behaviours.ToArray()) { b.ensureStarted(); }
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= now)
            {
                fixedTime += Time.fixedDeltaTime;
                FixedSteps++;
                Time.deltaTime = Time.fixedDeltaTime;
                send(MonoBehaviour.Msg.FixedUpdate);
                Physics.step();
            }
            Time.deltaTime = dt;
            if (OnBeforeUpdate != null) { OnBeforeUpdate(); }
            send(MonoBehaviour.Msg.Update);
            foreach (Coroutine c in coroutines.ToArray()) { if (c.ready) { c.advance(); } }
            send(MonoBehaviour.Msg.LateUpdate);
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) { if (o) { Object.destroyNow(o); } }
            }
            objects.RemoveAll(g => g.m_destroyed);
            behaviours.RemoveAll(b => b.m_destroyed);
        }

        static void send(MonoBehaviour.Msg msg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.m_on) { continue; }
                b.ensureStarted();
                if (b.m_on) { b.send(msg); }
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) { Step(); }
        }

        // Runs frames for this many unscaled seconds.
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-3)); }

        // Destroys every object without calling messages, drops coroutines, and puts Time back to its start.
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.m_destroyed = true;
                foreach (Component c in g.components) { c.m_destroyed = true; }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            assetRoot = null;
            frame = 0;
            now = fixedTime = 0;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Resources.clear();
            if (OnReset != null) { OnReset(); }
        }

        // Raised at the end of Reset; other stand-ins drop what they hold for the last game here.
        public static event Action OnReset;

        // Calls the method of that name (with arg, or with no parameter) on each MonoBehaviour of an active object, as Unity sends
        // OnApplicationPause and the like.
        public static void SendMessageToAll(string method, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b || !b.gameObject.activeInHierarchy) { continue; }
                System.Reflection.MethodInfo m = MonoBehaviour.find(b.GetType(), method, 1);
                if (m != null) { b.call(m, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
            }
        }

        internal static void stopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines.ToArray()) { if (ReferenceEquals(c.owner, b)) { c.stop(); } }
        }
    }
}
