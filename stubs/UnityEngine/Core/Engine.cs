// Stand-in for the Unity player loop: frames (Update, coroutines, scheduled actions, end of frame, destroys), life cycle calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int requests;
        internal static int frameCount;
        internal static bool inFrame, quit;
        internal static float time, deltaTime = 1f / 30;
        internal static string pendingScene;

        internal static float Now { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static string DataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static int RequestsInFlight { get { return Volatile.Read(ref requests); } }
        public static void BeginRequest() { Interlocked.Increment(ref requests); }
        public static void EndRequest() { Interlocked.Decrement(ref requests); }

        public static void Schedule(float delaySeconds, Action action)
        {
            scheduled.Add(new KeyValuePair<float, Action>(Now + delaySeconds, action));
        }

        public static void ReportException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Console.Error.WriteLine(e.ToString());
        }

        internal static void ReportError(string message) { Console.Error.WriteLine(message); }

        // Calls a life cycle method by name: private too, the most-derived declaration, no arguments.
        internal static void Call(MonoBehaviour b, string name)
        {
            var type = b.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(b, null) is IEnumerator e && b.gameObject.activeInHierarchy) StartRoutine(b, e);
            }
            catch (Exception e) { ReportException(e); }
        }

        internal static void Activate(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                try { c.OnEngineAwake(); } catch (Exception e) { ReportException(e); }
                if (c is MonoBehaviour a) Call(a, "Awake");
            }
            if (c is MonoBehaviour b && b.enabled && !b.m_Destroyed && b.gameObject.m_WasActive) Call(b, "OnEnable");
        }

        internal static void Deactivate(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (b.enabled && b.m_Awoken) Call(b, "OnDisable");
            foreach (var r in routines.ToArray()) if (r.owner == b) Stop(r);
        }

        // Active scene objects (activeOnly) or all scene objects, in hierarchy order.
        internal static List<Transform> Hierarchy(bool activeOnly)
        {
            var l = new List<Transform>();
            foreach (var r in roots.ToArray()) Walk(r, activeOnly, l);
            return l;
        }

        static void Walk(Transform t, bool activeOnly, List<Transform> l)
        {
            if (activeOnly && !t.gameObject.m_Active) return;
            l.Add(t);
            foreach (var c in t.m_Children) Walk(c, activeOnly, l);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { ReportException(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                Stop(c);
                foreach (var p in routines.ToArray()) if (!p.done && p.wait == c) Step(p);
                return;
            }
            var y = c.routine.Current;
            c.frame = inFrame ? frameCount : frameCount - 1;
            c.wait = y;
            if (y is WaitForSeconds w) c.until = Now + w.seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction)) c.wait = StartRoutine(c.owner, e);
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return time >= c.until;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine n: return n.done;
                default: return frameCount > c.frame;
            }
        }

        internal static void Frame()
        {
            float now = Now;
            deltaTime = frameCount == 0 ? 1f / 30 : Math.Clamp(now - time, 0.001f, 1f / 3);
            time = now;
            inFrame = true;
            var behaviours = new List<MonoBehaviour>();
            foreach (var t in Hierarchy(true))
                foreach (var c in t.gameObject.m_Components) if (c is MonoBehaviour b) behaviours.Add(b);
            foreach (var b in behaviours)
            {
                if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                // Start runs here just before each behaviour's own first Update, so one
                // behaviour's Start can come after another's Update in the same frame, while Unity
                // calls every pending Start of a frame before any Update.
                if (!b.m_Started)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                    if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                }
                // Update is the only per-frame message in this stub; Unity also sends FixedUpdate
                // and LateUpdate in its player loop.
                Call(b, "Update");
            }
            foreach (var c in routines.ToArray()) if (!c.done && Ready(c)) Step(c);
            foreach (var s in scheduled.ToArray())
            {
                if (s.Key > time) continue;
                scheduled.Remove(s);
                try { s.Value(); } catch (Exception e) { ReportException(e); }
            }
            foreach (var c in routines.ToArray()) if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                SceneManagement.SceneManager.Build(s);
            }
            frameCount++;
            inFrame = false;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject g)
            {
                var t = g.transform;
                t.Siblings?.Remove(t);
                t.SetScene(false);
                g.Refresh();
                var all = new List<Transform>();
                Walk(t, false, all);
                foreach (var x in all)
                    foreach (var c in x.gameObject.m_Components.ToArray())
                        if (c is MonoBehaviour b && b.m_Awoken) Call(b, "OnDestroy");
                foreach (var x in all)
                {
                    x.gameObject.m_Destroyed = true;
                    foreach (var c in x.gameObject.m_Components) c.m_Destroyed = true;
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c.gameObject.m_WasActive) Deactivate(c);
                if (c is MonoBehaviour b && b.m_Awoken) Call(b, "OnDestroy");
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        // Destroys every scene object at once and forgets pending work.
        internal static void Clear()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r.gameObject);
            routines.Clear();
            scheduled.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            quit = false;
            Input.Clear();
            Debug.logger.logEnabled = true;
        }
    }
}
