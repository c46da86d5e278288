// Stand-in for UnityEngine.MonoBehaviour and its coroutines: Unity's messages found by reflection and called as Unity calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal enum Msg { Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy }

        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        MethodInfo[] m_messages;
        bool m_awoken, m_started;
        internal bool m_on; // OnEnable was called and OnDisable has not been since

        // The method of that name declared on the class or a base class below MonoBehaviour, public or not.
        internal static MethodInfo find(Type type, string name, int maxParameters)
        {
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= maxParameters) { return m; }
                }
            }
            return null;
        }

        // As in Unity, an exception in a message is logged and the frame goes on.
        internal object call(MethodInfo m, object[] args)
        {
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }

        internal object send(Msg msg)
        {
            if (m_messages == null && !messages.TryGetValue(GetType(), out m_messages))
            {
                string[] names = Enum.GetNames(typeof(Msg));
                m_messages = new MethodInfo[names.Length];
                for (int i = 0; i < names.Length; i++) { m_messages[i] = find(GetType(), names[i], 0); }
                messages[GetType()] = m_messages;
            }
            MethodInfo m = m_messages[(int)msg];
            return m == null ? null : call(m, null);
        }

        internal void refresh()
        {
            if (m_destroyed) { return; }
            if (!gameObject.activeInHierarchy) { EngineLoop.stopCoroutines(this); }
            if (!m_awoken && gameObject.activeInHierarchy) { m_awoken = true; send(Msg.Awake); }
            bool on = !m_destroyed && m_enabled && gameObject.activeInHierarchy;
            if (on && !m_on) { m_on = true; send(Msg.OnEnable); }
            else if (!on && m_on) { m_on = false; send(Msg.OnDisable); }
        }

        internal void ensureStarted()
        {
            if (m_started || !m_on) { return; }
            m_started = true;
            IEnumerator routine = send(Msg.Start) as IEnumerator;
            if (routine != null) { StartCoroutine(routine); }
        }

        internal void destroyed()
        {
            if (m_on) { m_on = false; send(Msg.OnDisable); }
            if (m_awoken) { send(Msg.OnDestroy); }
            EngineLoop.stopCoroutines(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            c.advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineLoop.coroutines.ToArray()) { if (ReferenceEquals(c.owner, this) && c.routine == routine) { c.stop(); } }
        }

        // Unity stops by name only the coroutines started with StartCoroutine(string), which the game never calls.
        public void StopCoroutine(string methodName) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        int resumeFrame;
        double resumeAt;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool ready
        {
            get { return !done && EngineLoop.frame >= resumeFrame && EngineLoop.now >= resumeAt && (waitFor == null || waitFor.done); }
        }

        internal void stop() { done = true; EngineLoop.coroutines.Remove(this); }

        // Runs to the next yield: null waits a frame, WaitForSeconds scaled game time, an IEnumerator or Coroutine its end.
        internal void advance()
        {
            while (!done)
            {
                bool more = false;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); }
                if (!more) { stop(); return; }
                if (done) { return; }
                object y = routine.Current;
                resumeFrame = EngineLoop.frame + 1;
                resumeAt = 0;
                waitFor = y as Coroutine;
                if (y is WaitForSeconds) { resumeAt = EngineLoop.now + ((WaitForSeconds)y).seconds; }
                else if (y is IEnumerator) { waitFor = owner.StartCoroutine((IEnumerator)y); }
                if (waitFor == null || !waitFor.done) { return; }
            }
        }
    }
}
