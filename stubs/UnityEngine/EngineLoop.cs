// Stand-in for Unity's player loop and Time (host API, not a Unity member): the host calls Tick(dt) for each
// frame. A frame runs inside a Task on a single-thread TaskScheduler, so Task continuations made without a
// scheduler during a frame run on this thread at the start of the next frame. During a frame the thread also has
// a SynchronizationContext, as Unity's main thread does, whose Post queues onto that scheduler, so continuations
// made with TaskScheduler.FromCurrentSynchronizationContext() run there too; a host thread with no context of its
// own keeps it between frames. Time is simulated.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)EngineLoop.time; } }
        /// <summary>
        /// deltaTime is exactly the dt last passed to Tick (0 after Reset), with no timeScale and
        /// no cap such as Unity's Time.maximumDeltaTime; unscaledDeltaTime below returns the same
        /// value.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.deltaTime; } }
        public static float unscaledDeltaTime { get { return EngineLoop.deltaTime; } }
    }

    public static class EngineLoop
    {
        internal static double time;
        internal static float deltaTime;
        internal static int frameCount;
        static Thread frameThread;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly MainThreadScheduler scheduler = new MainThreadScheduler();
        static readonly MainThreadContext context = new MainThreadContext();

        /// <summary>The live GameObjects of the scene (registered prefabs are not in it).</summary>
        public static IEnumerable<GameObject> SceneObjects
        {
            get { return objects.Where(g => g.inScene && !g.destroyed).ToList(); }
        }

        /// <summary>One frame: continuations queued since the last frame, Starts, Updates, coroutines,
        /// LateUpdates, then the destroys that are due.</summary>
        public static void Tick(float dt)
        {
            if (frameThread != null) throw new InvalidOperationException("EngineLoop.Tick called during a frame.");
            frameCount++;
            time += dt;
            deltaTime = dt;
            Input.NextFrame();
            var frame = new Task(Frame);
            frameThread = Thread.CurrentThread;
            SynchronizationContext outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                frame.RunSynchronously(scheduler);
            }
            finally
            {
                frameThread = null;
                SynchronizationContext.SetSynchronizationContext(outer ?? context);
            }
            if (frame.IsFaulted) ExceptionDispatchInfo.Capture(frame.Exception.InnerException).Throw();
        }

        /// <summary>Ticks until `seconds` of simulated time have passed.</summary>
        public static void Run(float seconds, float dt = 0.05f)
        {
            double end = time + seconds - 1e-6;
            while (time < end) Tick(dt);
        }

        /// <summary>For tests: destroys every scene object at once, drops coroutines and queued continuations,
        /// sets the time back to 0. Registered prefabs and WWW servers stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects.Where(g => g.transform.parent == null)) DestroyNow(go);
            foreach (Coroutine c in coroutines.ToList()) c.Stop();
            coroutines.Clear();
            pendingDestroys.Clear();
            scheduler.Clear();
            time = 0;
            deltaTime = 0;
            frameCount = 0;
            Input.NextFrame();
            Input.NextFrame();
            AudioSource.playedClips.Clear();
        }

        static void Frame()
        {
            scheduler.RunQueued();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    object r = MonoBehaviour.CallMessage(b, "Start", null, false);
                    if (r is IEnumerator e) StartCoroutine(b, e);
                }
            }
            CallAll("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.Stop(); continue; }
                if (c.lastFrame != frameCount && c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            CallAll("LateUpdate");
            for (int round = 0; round < 100; round++)
            {
                List<KeyValuePair<Object, double>> due;
                lock (pendingDestroys)
                {
                    due = pendingDestroys.Where(p => p.Value <= time + 1e-6).ToList();
                    pendingDestroys.RemoveAll(p => p.Value <= time + 1e-6);
                }
                if (due.Count == 0) break;
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        static void CallAll(string name)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.isActiveAndEnabled) MonoBehaviour.CallMessage(b, name, null, false);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void SetInScene(GameObject go, bool inScene)
        {
            go.inScene = inScene;
            foreach (Transform t in go.transform.children) SetInScene(t.gameObject, inScene);
        }

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy)
            {
                mb.awoken = true;
                // Only Awake is sent when a behaviour is added or first becomes active; Unity
                // follows Awake with OnEnable and sends OnDisable on deactivation, but no code in
                // this stub calls OnEnable or OnDisable.
                MonoBehaviour.CallMessage(mb, "Awake", null, false);
            }
        }

        /// <summary>go (and its children that are active themselves) became active or inactive in the hierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active || go.destroyed) return;
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!active) mb.StopAllCoroutines();
                else if (!mb.awoken)
                {
                    mb.awoken = true;
                    MonoBehaviour.CallMessage(mb, "Awake", null, false);
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeInHierarchy == active && t.gameObject.activeSelf) ActiveChanged(t.gameObject, active);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            owner.routines.Add(co);
            // From another thread while a frame runs, the coroutine is posted and first steps on
            // the frame thread at the start of the next frame, whereas Unity throws when
            // StartCoroutine is called off the main thread; between frames any thread steps it
            // inline here.
            if (frameThread != null && frameThread != Thread.CurrentThread)
            {
                scheduler.Post(() => { if (!co.done) { coroutines.Add(co); co.Step(); } });
                return co;
            }
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            lock (pendingDestroys) pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        static readonly HashSet<Object> dying = new HashSet<Object>();

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed || !dying.Add(o)) return;
            try
            {
                Destroy(o);
            }
            finally
            {
                dying.Remove(o);
            }
        }

        static void Destroy(Object o)
        {
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (o is GameObject go)
            {
                // A registered prefab that is not in the scene is left untouched with no message,
                // whereas Unity logs an error that destroying assets is not permitted.
                if (!go.inScene && go.prefabBuilder != null) return;
                var tree = new List<GameObject>();
                Collect(go, tree);
                go.transform.parent?.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray()) EndComponent(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (o is Component comp)
            {
                EndComponent(comp);
                comp.destroyed = true;
                comp.gameObject?.components.Remove(comp);
                return;
            }
            o.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform t in go.transform.children) Collect(t.gameObject, tree);
        }

        static void EndComponent(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            mb.StopAllCoroutines();
            if (mb.awoken) MonoBehaviour.CallMessage(mb, "OnDestroy", null, false);
            behaviours.Remove(mb);
        }

        sealed class MainThreadScheduler : TaskScheduler
        {
            readonly ConcurrentQueue<Task> queue = new ConcurrentQueue<Task>();

            protected override void QueueTask(Task task) { queue.Enqueue(task); }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Thread.CurrentThread == frameThread && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks() { return queue.ToArray(); }

            public override int MaximumConcurrencyLevel { get { return 1; } }

            /// <summary>Runs the tasks queued before this call; those they queue wait for the next frame.</summary>
            internal void RunQueued()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out Task t)) TryExecuteTask(t);
            }

            internal void Post(Action action) { new Task(action).Start(this); }

            internal void Clear() { while (queue.TryDequeue(out Task _)) { } }
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { scheduler.Post(() => d(state)); }
        }
    }
}
