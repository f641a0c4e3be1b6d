// Stand-in for the Unity engine (not the real engine): EngineHost, the host's controls (scene, frames, input feed), the message dispatch and the main-thread SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The host's controls over the stand-in engine (not Unity API).</summary>
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static bool objectsDirty, behavioursDirty;
        static MainThreadContext context = new MainThreadContext();
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> messages = new ConcurrentDictionary<(Type, string), MethodInfo>();

        public static IReadOnlyList<GameObject> AllObjects
        {
            get
            {
                if (objectsDirty) { objects.RemoveAll(g => g.destroyed); objectsDirty = false; }
                return objects;
            }
        }
        public static IEnumerable<GameObject> RootObjects
        {
            get { foreach (var g in new List<GameObject>(AllObjects)) if (!g.destroyed && g.transform.parent == null) yield return g; }
        }

        public static bool AsyncOpen => context.open > 0 || !context.queue.IsEmpty;

        public static void NewScene()
        {
            // Destroys with messages off, so no OnDestroy runs, while Unity sends OnDestroy to
            // objects when their scene is unloaded.
            foreach (var g in objects.ToArray()) destroyNow(g, false);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            objectsDirty = behavioursDirty = false;
            Time.time = 0;
            Input.reset();
            Cursor.lockState = CursorLockMode.None;
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Input.step();
            if (behavioursDirty) { behaviours.RemoveAll(b => b.destroyed); behavioursDirty = false; }
            var snapshot = behaviours.ToArray();
            foreach (var b in snapshot)
                if (b.awoken && !b.started && live(b)) { b.started = true; send(b, "Start"); }
            // A frame here sends only Start, Update and OnGUI. Unity also sends FixedUpdate,
            // LateUpdate and OnEnable, and may call OnGUI several times a frame, once per GUI
            // event.
            foreach (var b in snapshot) if (b.started && live(b)) send(b, "Update");
            foreach (var b in snapshot) if (b.started && live(b)) send(b, "OnGUI");
            for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out var item); n--)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Console.WriteLine(e); }
            }
            for (int i = 0; i < pendingDestroy.Count; i++) destroyNow(pendingDestroy[i], true);
            pendingDestroy.Clear();
            Time.time += Time.deltaTime;
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        public static int RunUntilIdle(int maxFrames = 5000)
        {
            int frames = 0;
            for (; ; )
            {
                RunFrame();
                if (++frames >= maxFrames || !AsyncOpen) return frames;
                // Work is still running on worker threads: wait (up to 100 ms) for a continuation rather than outrun it with empty frames.
                if (context.queue.IsEmpty) context.posted.WaitOne(100);
            }
        }

        // Input fed by the host; takes effect in the next frame run.
        public static void PressKey(string key) => Input.press(Input.parse(key));
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetMousePosition(float x, float y) => Input.hostMouse = new Vector3(x, y, 0);
        public static void Click() => Input.press(KeyCode.Mouse0);
        public static void Scroll(float delta) => Input.pendingScroll += delta;

        static bool live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void register(GameObject g) => objects.Add(g);

        internal static void addBehaviour(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) { b.awoken = true; send(b, "Awake"); }
        }

        /// <summary>Runs Awake on components of g and its descendants not yet awoken, if g is active in the hierarchy.</summary>
        internal static void awakeTree(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken && !b.destroyed) { b.awoken = true; send(b, "Awake"); }
            foreach (var t in g.transform.children.ToArray()) awakeTree(t.gameObject);
        }

        internal static void queueDestroy(Object o) { if (!o.destroyed) pendingDestroy.Add(o); }

        internal static void destroyNow(Object o, bool messages)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var t in g.transform.children.ToArray()) destroyNow(t.gameObject, messages);
                foreach (var c in g.components.ToArray()) destroyComponent(c, messages);
                g.components.Clear();
                g.transform.parent?.children.Remove(g.transform);
                objectsDirty = true;
            }
            else if (o is Transform) return; // Unity refuses to destroy a Transform on its own
            else if (o is Component c)
            {
                destroyComponent(c, messages);
                c.gameObject?.components.Remove(c);
                return;
            }
            o.destroyed = true;
            o.onDestroyed();
        }

        static void destroyComponent(Component c, bool messages)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                behavioursDirty = true;
                if (messages && b.awoken) send(b, "OnDestroy");
            }
            c.destroyed = true;
            c.onDestroyed();
        }

        /// <summary>Calls a parameterless instance message by name (public or not, declared on the class or a base class), printing any exception.</summary>
        internal static void send(MonoBehaviour b, string message)
        {
            MethodInfo m = messages.GetOrAdd((b.GetType(), message), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var mi = t.GetMethod(key.Item2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (mi != null) return mi;
                }
                return null;
            });
            if (m == null) return;
            try { m.Invoke(b, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        /// <summary>The main thread's context: awaits post their continuations here; RunFrame runs them.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal readonly AutoResetEvent posted = new AutoResetEvent(false);
            internal int open;
            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); posted.Set(); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override void OperationStarted() => Interlocked.Increment(ref open);
            public override void OperationCompleted() => Interlocked.Decrement(ref open);
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
