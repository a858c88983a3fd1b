// Stand-in for the frames that Unity's player runs (the player/ program and the tests drive it), for Unity's Time and its main-thread SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Time
    {
        /// <summary>
        /// There is no timeScale here, and Frame and Reset keep time and deltaTime equal to their
        /// unscaled forms; Unity scales them by Time.timeScale.
        /// </summary>
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        sealed class MainContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new();
            public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly MainContext Main = new();
        internal static readonly List<Transform> Roots = new();
        internal static readonly List<Object> Pending = new();
        static readonly List<MonoBehaviour> Awoken = new();
        static readonly Dictionary<(Type, string), MethodInfo> Methods = new();

        public static event Action EarlyUpdate, Updating;
        public static IEnumerable<GameObject> SceneRoots => Roots.Select(t => t.gameObject).ToArray();

        public static void Install() => SynchronizationContext.SetSynchronizationContext(Main);

        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var g = new GameObject(name, typeof(Transform), true);
            foreach (var t in components) g.AddComponent(t);
            return g;
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (SynchronizationContext.Current != Main) Install();
            deltaTime = Math.Max(deltaTime, 1e-4f);
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Time.frameCount++;
            for (int n = Main.Queue.Count; n > 0 && Main.Queue.TryDequeue(out var w); n--) Safe(() => w.Item1(w.Item2));
            Raise(EarlyUpdate);
            foreach (var m in Awoken.ToArray())
                if (Ok(m) && !m.started) { m.started = true; Call(m, "Start"); }
            Each("Update");
            Raise(Updating);
            Each("LateUpdate");
            while (Pending.Count > 0)
            {
                var a = Pending.ToArray();
                Pending.Clear();
                foreach (var o in a) DestroyNow(o);
            }
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f, bool realTime = false)
        {
            var clock = Stopwatch.StartNew();
            var t0 = Time.time;
            while (!done())
            {
                var s = clock.Elapsed.TotalSeconds;
                if (s > timeoutSeconds && (realTime || Time.time - t0 > timeoutSeconds)) return false;
                Frame();
                if (realTime) Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, 1 / 60.0 - (clock.Elapsed.TotalSeconds - s))));
                else if (Main.Queue.IsEmpty) Thread.Sleep(1);
            }
            return true;
        }

        public static void Reset()
        {
            foreach (var t in Roots.ToArray()) DestroyNow(t.gameObject);
            Roots.Clear();
            Pending.Clear();
            Awoken.Clear();
            Main.Queue.Clear();
            EarlyUpdate = Updating = null;
            Time.time = Time.unscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 1f / 60f;
            Time.frameCount = 0;
        }

        internal static IEnumerable<GameObject> All() => Roots.ToArray().SelectMany(t => t.gameObject.Tree(true));

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Raise(Action e)
        {
            if (e != null) foreach (Action a in e.GetInvocationList()) Safe(a);
        }

        static bool Ok(MonoBehaviour m) => !m.destroyed && m.on && m.gameObject.live;

        static void Each(string message)
        {
            foreach (var m in Awoken.ToArray())
                if (Ok(m) && m.started) Call(m, message);
        }

        // Unity finds a message by name in the class or its bases, whatever its access.
        static void Call(MonoBehaviour m, string message)
        {
            var type = m.GetType();
            if (!Methods.TryGetValue((type, message), out var mi))
            {
                for (var t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                Methods[(type, message)] = mi;
            }
            // A message that returns IEnumerator, such as a Start coroutine, is only invoked here
            // and its result dropped; Unity runs it as a coroutine.
            if (mi != null) Safe(() => mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        internal static void Activate(MonoBehaviour m)
        {
            if (!m.gameObject.live || m.destroyed) return;
            if (!m.awoken)
            {
                m.awoken = true;
                Awoken.Add(m);
                Call(m, "Awake");
            }
            if (m.enabled && !m.on && !m.destroyed && m.gameObject.live)
            {
                m.on = true;
                Call(m, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (!m.on) return;
            m.on = false;
            Call(m, "OnDisable");
        }

        // Sends Awake/OnEnable or OnDisable where a change of activity, parent or scene changed whether an object is live.
        internal static void Refresh(GameObject g)
        {
            var live = !g.destroyed && g.activeInHierarchy && !g.transform.root.gameObject.asset;
            if (live != g.live)
            {
                g.live = live;
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour m)
                        if (live) Activate(m); else Disable(m);
            }
            foreach (var c in g.transform.children.ToArray()) Refresh(c.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g)
            {
                Off(g);
                End(g);
                g.transform.Siblings?.Remove(g.transform);
                g.transform.parent_ = null;
            }
            else if (o is Component c)
            {
                // Destroying a Transform does nothing here; Unity refuses it with a logged error.
                if (c is Transform) return;
                Finish(c);
                c.gameObject.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Off(GameObject g)
        {
            g.live = false;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) Disable(m);
            foreach (var t in g.transform.children.ToArray()) Off(t.gameObject);
        }

        static void End(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) Finish(c);
            foreach (var t in g.transform.children.ToArray()) End(t.gameObject);
            g.destroyed = true;
        }

        static void Finish(Component c)
        {
            if (c is MonoBehaviour m)
            {
                Disable(m);
                if (m.awoken) Call(m, "OnDestroy");
                Awoken.Remove(m);
            }
            c.destroyed = true;
        }
    }
}
