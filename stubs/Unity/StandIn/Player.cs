// Stand-in of the Unity player loop: the driver that runs frames and reads typed commands (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Runs the one global scene. A frame (Step) advances game time by FrameTime (1/60 s, times Time.timeScale) and runs:
    /// AfterSceneLoad [RuntimeInitializeOnLoadMethod] methods (first Step after Reset; the other load types run before
    /// the first MonoBehaviour is added or at that Step), queued main-thread work (await continuations, finished web
    /// requests), Start of new behaviours, FixedUpdate, Update, coroutines (null, WaitForSeconds, ...), Invoke,
    /// LateUpdate, WaitForEndOfFrame coroutines, then Destroy at frame end.
    /// </summary>
    public static partial class Player
    {
        /// <summary>Game time of one frame, in seconds (unscaled).</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Folders that Resources.Load reads.</summary>
        public static readonly List<string> ResourceRoots = new List<string>();

        /// <summary>Exceptions thrown by scripts during frames (logged as Unity does); cleared by Reset.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Other stand-in areas clear their static state here; raised by Reset.</summary>
        public static event Action Resetting;

        internal static readonly List<Transform> s_Roots = new List<Transform>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static bool s_BehavioursDirty;
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        private static MonoBehaviour[] s_Buffer = new MonoBehaviour[64];
        [ThreadStatic] internal static bool BuildingAsset;
        internal static int MainThreadId = Thread.CurrentThread.ManagedThreadId;
        internal static readonly StandInSynchronizationContext SyncContext = new StandInSynchronizationContext();

        /// <summary>Clears every object and the stand-in's static state (scene, time, PlayerPrefs, ResourceRoots...).</summary>
        public static void Reset()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(SyncContext);
            try
            {
                // Objects that OnDestroy handlers create while the scene goes are cleared too.
                while (s_Roots.Any(Object.IsAlive))
                {
                    foreach (Transform root in s_Roots.ToArray())
                    {
                        if (Object.IsAlive(root)) DestroyNow(root.m_GameObject, true);
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            lock (s_Operations) s_Operations.Clear();
            ResourceRoots.Clear();
            Exceptions.Clear();
            SyncContext.Clear();
            RuntimeInitializer.Rearm();
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.ResetClock();
            Application.ResetState();
            PlayerPrefs.DeleteAll();
            Resources.ClearCache();
            EventSystems.EventSystem.ResetAll();
            Resetting?.Invoke();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(SyncContext);
            try
            {
                Time.BeginFrame();
                RuntimeInitializer.RunAfterScene();
                SyncContext.RunPending();
                PollOperations();
                int count = SnapshotBehaviours();
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = s_Buffer[i];
                    if (!b.m_Started && b.m_EnabledState && !b.m_Destroyed)
                    {
                        b.m_Started = true;
                        Messages.Send(b, b.m_Messages.Start);
                    }
                }
                // FixedUpdate runs exactly once per Step here, after the Start pass. Unity instead
                // runs it on its own fixed timestep, so a Unity frame may run it zero times or
                // several times.
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = s_Buffer[i];
                    if (b.m_Messages.FixedUpdate != null && b.m_Started && b.m_EnabledState && !b.m_Destroyed) Messages.Invoke(b.m_Messages.FixedUpdate, b);
                }
                UpdateStarting?.Invoke();
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = s_Buffer[i];
                    if (b.m_Messages.Update != null && b.m_Started && b.m_EnabledState && !b.m_Destroyed) Messages.Invoke(b.m_Messages.Update, b);
                }
                RunCoroutines(false);
                RunInvokes();
                LateUpdateStarting?.Invoke();
                for (int i = 0; i < count; i++)
                {
                    MonoBehaviour b = s_Buffer[i];
                    if (b.m_Messages.LateUpdate != null && b.m_Started && b.m_EnabledState && !b.m_Destroyed) Messages.Invoke(b.m_Messages.LateUpdate, b);
                }
                RunCoroutines(true);
                Array.Clear(s_Buffer, 0, count);
                RunDestroyQueue();
                FrameEnded?.Invoke();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            if (OperationsPending) PaceToRealTime();
        }

        /// <summary>Raised each frame after Start and FixedUpdate, before Update (for other stand-in areas, e.g. the player loop).</summary>
        public static event Action UpdateStarting;

        /// <summary>Raised each frame after Update, coroutines and Invoke, before LateUpdate.</summary>
        public static event Action LateUpdateStarting;

        /// <summary>Raised at the end of each frame, after Destroy (for other stand-in areas).</summary>
        public static event Action FrameEnded;

        /// <summary>Runs frames until that much game time (unscaled) has passed; at least one frame.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// Runs frames paced at real time (for work on other threads) until the condition holds or timeoutSeconds of
        /// real time pass; true when the condition held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            Stopwatch watch = Stopwatch.StartNew();
            double game = 0;
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step();
                game += FrameTime;
                double ahead = game - watch.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(ahead, FrameTime)));
            }
            return true;
        }

        private static void PaceToRealTime()
        {
            double wait = Time.RealSecondsIntoFrame();
            if (wait < FrameTime) Thread.Sleep(TimeSpan.FromSeconds(FrameTime - wait));
        }

        /// <summary>Runs an action on the main thread in the next frame (as Unity's synchronization context does).</summary>
        public static void RunOnMainThread(Action action) => SyncContext.Post(_ => action(), null);

        internal static void SendApplicationQuit()
        {
            // Its own copy: Quit may come in the middle of a frame, whose snapshot stays in use.
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Messages.OnApplicationQuit != null && !b.m_Destroyed) Messages.Invoke(b.m_Messages.OnApplicationQuit, b);
            }
        }

        internal static void ReportException(Exception e)
        {
            lock (Exceptions) Exceptions.Add(e);
            Debug.LogException(e);
        }

        private static int SnapshotBehaviours()
        {
            if (s_BehavioursDirty)
            {
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_BehavioursDirty = false;
            }
            int count = s_Behaviours.Count;
            if (s_Buffer.Length < count) s_Buffer = new MonoBehaviour[count * 2];
            s_Behaviours.CopyTo(s_Buffer);
            return count;
        }

        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();

        /// <summary>Watches an operation finished by another thread; the frame loop completes it on the main thread.</summary>
        internal static void TrackOperation(AsyncOperation op)
        {
            lock (s_Operations) s_Operations.Add(op);
        }

        /// <summary>True while web requests or outside work are in flight or await continuations wait for a frame.</summary>
        public static bool Busy => OperationsPending || SyncContext.HasPending;

        private static bool OperationsPending
        {
            get { lock (s_Operations) return s_Operations.Count > 0; }
        }

        private static void PollOperations()
        {
            AsyncOperation[] ops;
            lock (s_Operations)
            {
                if (s_Operations.Count == 0) return;
                ops = s_Operations.ToArray();
            }
            foreach (AsyncOperation op in ops)
            {
                if (!op.PollDone()) continue;
                lock (s_Operations) s_Operations.Remove(op);
                op.Complete();
            }
        }

        // ---- scene registry ----

        internal static void AddRoot(Transform t)
        {
            s_Roots.Add(t);
        }

        internal static List<Transform> SiblingList(Transform t)
        {
            if ((object)t.m_Parent != null) return t.m_Parent.m_Children;
            return t.m_GameObject.m_IsAsset ? null : s_Roots;
        }

        internal static void RegisterComponent(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            RuntimeInitializer.RunBeforeScene();
            int order = mb.m_Messages.Order;
            int i = s_Behaviours.Count;
            // Behaviours are kept sorted by execution order, and behaviours with equal order stay
            // in the order they were registered, so every pass runs them in that one fixed order.
            // Unity gives no such guarantee between behaviours that share an execution order.
            if (order != 0 || (i > 0 && s_Behaviours[i - 1].m_Messages.Order > 0))
            {
                while (i > 0 && s_Behaviours[i - 1].m_Messages.Order > order) i--;
            }
            s_Behaviours.Insert(i, mb);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (Transform root in s_Roots.ToArray())
            {
                if ((object)root == null || root.m_Destroyed) continue;
                foreach (Component c in root.m_GameObject.GetComponentsInChildren(type, includeInactive)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                Transform t = FindPath(name.TrimStart('/'));
                return t != null && t.m_GameObject.activeInHierarchy ? t.m_GameObject : null;
            }
            foreach (Transform root in s_Roots.ToArray())
            {
                foreach (Transform t in root.m_GameObject.GetComponentsInChildren<Transform>())
                {
                    if (t.m_GameObject.m_Name == name) return t.m_GameObject;
                }
            }
            return null;
        }

        /// <summary>The object at a path "Root/Child/Grandchild" (root name first), active or not; null when none.</summary>
        public static Transform FindPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (Transform root in s_Roots.ToArray())
            {
                string rootName = root.m_GameObject.m_Name;
                if (!Object.IsAlive(root)) continue;
                if (path == rootName) return root;
                if (path.StartsWith(rootName + "/", StringComparison.Ordinal))
                {
                    Transform t = root.Find(path.Substring(rootName.Length + 1));
                    if (t != null) return t;
                }
            }
            return null;
        }

        // ---- lifecycle ----

        internal static void RefreshActive(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b) RefreshBehaviour(b, active);
                if (!go.activeInHierarchy && active) return;
            }
            if (!active) StopCoroutinesOf(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) RefreshActive(child.m_GameObject);
            }
        }

        internal static void RefreshBehaviour(Behaviour b) => RefreshBehaviour(b, b.m_GameObject.activeInHierarchy);

        private static void RefreshBehaviour(Behaviour b, bool goActive)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject.m_IsAsset) return;
            if (goActive && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Invoke(mb.m_Messages.Awake, mb);
                if (mb.m_Destroyed) return;
                goActive = mb.m_GameObject.activeInHierarchy;
            }
            bool shouldBeEnabled = goActive && mb.enabled;
            if (shouldBeEnabled && !mb.m_EnabledState)
            {
                mb.m_EnabledState = true;
                Messages.Send(mb, mb.m_Messages.OnEnable);
            }
            else if (!shouldBeEnabled && mb.m_EnabledState)
            {
                mb.m_EnabledState = false;
                Messages.Invoke(mb.m_Messages.OnDisable, mb);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, delay > 0f ? Time.timeAsDouble + delay : double.MinValue));
        }

        private static void RunDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            double now = Time.timeAsDouble;
            KeyValuePair<Object, double>[] due = s_DestroyQueue.FindAll(p => p.Value <= now).ToArray();
            s_DestroyQueue.RemoveAll(p => p.Value <= now);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj) => DestroyNow(obj, true);

        private static void DestroyNow(Object obj, bool messages)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>();
                CollectTree(go.m_Transform, all);
                if (messages && !go.m_IsAsset)
                {
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_Components.ToArray())
                        {
                            if (c is MonoBehaviour mb && mb.m_EnabledState && !mb.m_Destroyed)
                            {
                                mb.m_EnabledState = false;
                                Messages.Invoke(mb.m_Messages.OnDisable, mb);
                            }
                        }
                    }
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_Components.ToArray())
                        {
                            if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Invoke(mb.m_Messages.OnDestroy, mb);
                        }
                    }
                }
                Detach(go.m_Transform);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components) MarkDestroyed(c);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && messages)
                {
                    if (mb.m_EnabledState)
                    {
                        mb.m_EnabledState = false;
                        Messages.Invoke(mb.m_Messages.OnDisable, mb);
                    }
                    if (mb.m_Awoken) Messages.Invoke(mb.m_Messages.OnDestroy, mb);
                }
                c.m_GameObject?.m_Components.Remove(c);
                MarkDestroyed(c);
            }
            else
            {
                if (obj is ScriptableObject so && messages) so.SendDestroy();
                obj.m_Destroyed = true;
            }
        }

        private static void MarkDestroyed(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_BehavioursDirty = true;
                StopCoroutines(mb, _ => true);
                CancelInvoke(mb, null);
            }
        }

        private static void CollectTree(Transform t, List<GameObject> all)
        {
            all.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children) CollectTree(child, all);
        }

        internal static void Detach(Transform t)
        {
            List<Transform> siblings = SiblingList(t);
            siblings?.Remove(t);
            t.m_Parent = null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!Object.IsAlive(owner) || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner != null ? owner.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) c.m_Done = true;
            }
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if ((object)c.m_Owner.m_GameObject == go) c.m_Done = true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            if (s_Coroutines.Count == 0) return;
            Coroutine[] all = s_Coroutines.ToArray();
            int frame = Time.frameCount;
            double now = Time.timeAsDouble;
            foreach (Coroutine c in all)
            {
                if (c.m_Done || c.m_EndOfFrame != endOfFrame) continue;
                if (!Object.IsAlive(c.m_Owner)) { c.m_Done = true; continue; }
                if (frame < c.m_ResumeFrame || now < c.m_ResumeTime) continue;
                object wait = c.m_WaitFor;
                if (wait is Coroutine other && !other.m_Done) continue;
                if (wait is AsyncOperation op && !op.isDone) continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void Advance(Coroutine c)
        {
            c.m_WaitFor = null;
            c.m_ResumeTime = 0;
            c.m_EndOfFrame = false;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    c.m_Done = true;
                    ReportException(e);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                c.m_ResumeFrame = Time.frameCount + 1;
                switch (y)
                {
                    case null:
                        return;
                    case WaitForSeconds w:
                        c.m_ResumeTime = Time.timeAsDouble + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_ResumeFrame = Time.frameCount;
                        c.m_EndOfFrame = true;
                        return;
                    case Coroutine other:
                        c.m_WaitFor = other;
                        if (other.m_Done) c.m_ResumeFrame = Time.frameCount;
                        return;
                    case AsyncOperation op:
                        c.m_WaitFor = op;
                        return;
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        // ---- Invoke ----

        private sealed partial class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public int Frame;
            public float Rate;
            public bool Cancelled;
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = methodName, Time = UnityEngine.Time.timeAsDouble + Math.Max(0f, time), Frame = UnityEngine.Time.frameCount + 1, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.Owner == (object)owner && (methodName == null || e.Method == methodName)) e.Cancelled = true;
            }
        }

        private static void RunInvokes()
        {
            if (s_Invokes.Count == 0) return;
            double now = Time.timeAsDouble;
            int frame = Time.frameCount;
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled || now < e.Time || frame < e.Frame) continue;
                if (!Object.IsAlive(e.Owner)) { e.Cancelled = true; continue; }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                    e.Frame = frame + 1;
                }
                else
                {
                    e.Cancelled = true;
                }
                System.Reflection.MethodInfo m = Messages.Find(e.Owner.GetType(), e.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    e.Cancelled = true;
                    continue;
                }
                Messages.Invoke(m, e.Owner);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
