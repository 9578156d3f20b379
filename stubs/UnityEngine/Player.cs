// Stand-in for the Unity player: the frame loop, the script lifecycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke by name, deferred Destroy, Instantiate and
// scene loading from the host's scene table, with serialized references filled as a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Player
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Action> s_FrameHooks = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_Building;
        static int s_PendingScene = -1;
        static int s_ActiveScene = -1;
        static int s_SceneHandle;
        internal static int s_Frame;
        public static bool Running { get; private set; }

        class InvokeEntry
        {
            public MonoBehaviour owner; public string method; public float time; public float repeat;
        }

        // ---------- scene table ----------

        /// <summary>Adds a scene to the build settings, in build order.</summary>
        public static void AddScene(string name, Action build) => s_Scenes.Add((name, build));
        public static int SceneCount => s_Scenes.Count;
        internal static string SceneName(int index) => index >= 0 && index < s_Scenes.Count ? s_Scenes[index].name : "";
        public static int SceneIndex(string name) => s_Scenes.FindIndex(s => s.name == name);
        internal static Scene ActiveScene => new Scene(s_SceneHandle, SceneName(s_ActiveScene), s_ActiveScene);
        internal static Scene SceneOf(GameObject go) => go.transform.root.gameObject.m_DontDestroy ? new Scene(-1, "DontDestroyOnLoad", -1) : ActiveScene;

        internal static bool RequestScene(int index)
        {
            if (index < 0 || index >= s_Scenes.Count) return false;
            s_PendingScene = index;
            return true;
        }

        static void LoadPendingScene()
        {
            int index = s_PendingScene;
            s_PendingScene = -1;
            foreach (var go in s_Objects.ToList())
                if (go.transform.m_Parent == null && !go.m_DontDestroy && !go.m_Destroyed) DestroyNow(go);
            s_ActiveScene = index;
            s_SceneHandle++;
            int firstNew = s_Objects.Count;
            s_Building = true;
            try
            {
                s_Scenes[index].build();
                var created = s_Objects.Skip(firstNew).ToList();
                FillScene(created);
            }
            finally { s_Building = false; }
            foreach (var go in s_Objects.Skip(firstNew).ToList())
                if (go.transform.m_Parent == null && !go.m_IsPrefab && go.activeInHierarchy) ActivationChanged(go, true);
            s_ScenesLoaded++;
            SceneManagement.SceneManager.RaiseSceneLoaded(ActiveScene);
        }

        // ---------- registry ----------

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }
        internal static bool IsPrefab(GameObject go) => go.transform.root.gameObject.m_IsPrefab;
        internal static IEnumerable<GameObject> AllObjects() => s_Objects.Where(g => !g.m_Destroyed && !IsPrefab(g)).ToList();
        public static IEnumerable<GameObject> RootObjects() => AllObjects().Where(g => g.transform.m_Parent == null);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToList())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.m_Parent) parts.Insert(0, t.m_GameObject.name);
            return string.Join("/", parts);
        }
        public static bool PathMatches(GameObject go, string path)
        {
            var parts = path.Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.m_GameObject.name != parts[i]) return false;
                t = t.m_Parent;
            }
            return true;
        }
        /// <summary>The first active object whose path ends with PATH (names joined by '/').</summary>
        public static GameObject Find(string path, bool includeInactive = false) =>
            AllObjects().FirstOrDefault(g => (includeInactive || g.activeInHierarchy) && PathMatches(g, path));

        // ---------- components and lifecycle ----------

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type.IsAbstract) type = DefaultImplementation(type);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && go.GetComponent(rt) == null) AddComponent(go, rt);
            if (!s_Building && !IsPrefab(go) && go.activeInHierarchy && c is MonoBehaviour mb) Wake(mb);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (s_Building || IsPrefab(go)) return;
            foreach (var t in Transform.Walk(go.transform))
            {
                var g = t.m_GameObject;
                if (g.m_Destroyed) continue;
                if (active && !g.activeInHierarchy) continue;
                foreach (var c in g.m_Components.ToList())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    if (active) Wake(mb);
                    else Disable(mb, true);
                }
            }
        }

        static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) mb.StopAllCoroutines();
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || s_Building || IsPrefab(b.m_GameObject) || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(mb); else Disable(mb, false);
        }

        internal static void ParentChanged(GameObject go) { }

        static int s_ScenesLoaded;
        internal static AsyncOperation SceneOperation()
        {
            int target = s_ScenesLoaded + 1;
            return new AsyncOperation { m_IsDone = () => s_ScenesLoaded >= target };
        }

        internal static void WhenDone(AsyncOperation op, Action<AsyncOperation> action)
        {
            Action hook = null;
            hook = () => { if (op.isDone) { s_FrameHooks.Remove(hook); action(op); } };
            s_FrameHooks.Add(hook);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static object Call(Component c, string method, params object[] args)
        {
            var m = FindMethod(c.GetType(), method);
            if (m == null) return null;
            var ps = m.GetParameters();
            if (ps.Length != args.Length) args = ps.Length == 0 ? null : args.Concat(Enumerable.Repeat<object>(null, ps.Length)).Take(ps.Length).ToArray();
            try
            {
                var r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb && (method == "Start" || method.StartsWith("OnApplication")))
                    StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        /// <summary>
        /// The argument is dropped and each method is called with its parameters filled with null
        /// in this stub, unlike Unity, which passes the argument to a receiving method that takes
        /// one. This stub also looks only at MonoBehaviour components.
        /// </summary>
        internal static void SendMessage(GameObject go, string method, object arg)
        {
            foreach (var c in go.m_Components.ToList()) if (c is MonoBehaviour) Call(c, method);
        }

        public static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        // ---------- destroy ----------

        // An object destroyed before its first frame (as in Awake) gets no Start.
        static bool DestroyPending(MonoBehaviour mb) =>
            s_DestroyQueue.Any(d => d.time <= Time.time && (d.obj == (Object)mb || (d.obj is GameObject go && mb.transform.IsChildOf(go.transform))));

        internal static void QueueDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                foreach (var t in Transform.Walk(go.transform).Reverse())
                {
                    foreach (var c in t.m_GameObject.m_Components.ToList())
                    {
                        if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, "OnDestroy");
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour m2) CancelInvoke(m2, null);
                    }
                    t.m_GameObject.m_Destroyed = true;
                    s_Objects.Remove(t.m_GameObject);
                }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.m_GameObject); return; }
                if (comp is MonoBehaviour mb)
                {
                    if (comp.m_GameObject.activeInHierarchy) Disable(mb, true);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                    CancelInvoke(mb, null);
                }
                comp.m_Destroyed = true;
                comp.m_GameObject.m_Components.Remove(comp);
            }
            else obj.m_Destroyed = true;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.m_LastFrame = s_Frame;
            while (true)
            {
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e) { LogException(e); co.Stop(); return; }
                if (!more) { co.Stop(); return; }
                object y = co.m_Routine.Current;
                co.m_Wait = y;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.m_Wait = co.m_Child = new Coroutine { m_Owner = co.m_Owner, m_Routine = nested, m_Parent = co };
                    co.m_Owner.m_Coroutines.Add(co.m_Child);
                    s_Coroutines.Add(co.m_Child);
                    Step(co.m_Child);
                    if (co.m_Child.m_Done) { co.m_Child = null; continue; }
                }
                else if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) co.m_ResumeAt = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.m_Wait;
            if (endOfFrame) return y is WaitForEndOfFrame;
            if (y is WaitForEndOfFrame) return false;
            if (co.m_LastFrame == s_Frame) return false;
            switch (y)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.m_ResumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= co.m_ResumeAt;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.m_Done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.Stop(); continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); }
                catch (Exception e) { LogException(e); co.Stop(); continue; }
                if (!ready) continue;
                co.m_Child = null;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---------- invoke ----------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToList())
            {
                if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (Time.time < inv.time || !s_Invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else s_Invokes.Remove(inv);
                if (inv.repeat > 0 && !inv.owner.isActiveAndEnabled) continue;
                Call(inv.owner, inv.method);
            }
        }

        // ---------- frame loop ----------

        /// <summary>Runs once a frame, before the scripts' Update (used by the stand-ins).</summary>
        internal static void AddFrameHook(Action hook) => s_FrameHooks.Add(hook);
        internal static void RemoveFrameHook(Action hook) => s_FrameHooks.Remove(hook);

        // Continuations of async methods come back to the main thread, as with Unity's context.
        sealed class MainThreadContext : SynchronizationContext
        {
            public readonly Queue<(SendOrPostCallback, object)> Posted = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (Posted) Posted.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public void Run()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (Posted) { if (Posted.Count == 0) return; item = Posted.Dequeue(); }
                    try { item.d(item.state); } catch (Exception e) { LogException(e); }
                }
            }
        }
        static readonly MainThreadContext s_Context = new MainThreadContext();

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var go in s_Objects.ToList())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || IsPrefab(go)) continue;
                foreach (var c in go.m_Components.ToList())
                    if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed && mb.m_Awoken) yield return mb;
            }
        }

        /// <summary>Loads the first scene of the table.</summary>
        public static void Start(int sceneIndex = 0)
        {
            Running = true;
            SynchronizationContext.SetSynchronizationContext(s_Context);
            Time.Begin();
            RequestScene(sceneIndex);
            LoadPendingScene();
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            s_Frame++;
            Time.Advance();
            if (s_AfterBusy != null && Time.realtimeSinceStartup >= s_BusyUntil) { var release = s_AfterBusy; s_AfterBusy = null; release(); } // a hold ends also when frames run without the console
            Input.BeginFrame();
            s_Context.Run();
            foreach (var hook in s_FrameHooks.ToList())
            {
                try { hook(); } catch (Exception e) { LogException(e); }
            }
            foreach (var mb in LiveBehaviours().ToList())
            {
                if (mb.m_Started || !mb.isActiveAndEnabled || DestroyPending(mb)) continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
            foreach (var mb in LiveBehaviours().ToList())
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in LiveBehaviours().ToList())
                if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in s_DestroyQueue.ToList())
            {
                if (Time.time < d.time) continue;
                s_DestroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            if (s_PendingScene >= 0) LoadPendingScene();
        }

        /// <summary>Runs frames in real time for the given number of seconds.</summary>
        public static void RunFor(float seconds)
        {
            var end = Time.realtimeSinceStartup + seconds;
            while (Running && Time.realtimeSinceStartup < end) { ReleaseHold(); Frame(); Thread.Sleep(FrameSleep()); }
        }

        /// <summary>Runs frames until the condition holds or the time runs out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float timeout)
        {
            var end = Time.realtimeSinceStartup + timeout;
            while (Running && Time.realtimeSinceStartup < end)
            {
                if (condition()) return true;
                ReleaseHold();
                Frame();
                Thread.Sleep(FrameSleep());
            }
            return condition();
        }

        internal static int FrameSleep()
        {
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            return Math.Max(1, 1000 / fps);
        }

        public static void Quit()
        {
            if (!Running) return;
            // Quitting here only calls OnApplicationQuit and stops the loop; no OnDisable or
            // OnDestroy follows in this stub, unlike Unity, which disables and destroys the live
            // scripts after OnApplicationQuit.
            foreach (var mb in LiveBehaviours().ToList()) Call(mb, "OnApplicationQuit");
            Running = false;
        }

        /// <summary>The device sends the app to the background (true) or brings it back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in LiveBehaviours().ToList())
            {
                if (paused) { Call(mb, "OnApplicationFocus", false); Call(mb, "OnApplicationPause", true); }
            }
            foreach (var mb in LiveBehaviours().ToList())
            {
                if (!paused) { Call(mb, "OnApplicationPause", false); Call(mb, "OnApplicationFocus", true); }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal Coroutine m_Parent, m_Child;
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_LastFrame;
        internal bool m_Done;

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            m_Child?.Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false in this stub, unlike Unity, where keepWaiting stays true until the
        /// real-time wait has passed. The frame loop here does the waiting itself through the
        /// coroutine's resume time, so code that reads keepWaiting directly sees no wait.
        /// </summary>
        public override bool keepWaiting => false;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// There is no fixed-step loop in this stub: Ready reaches its default case for this yield, so
    /// the coroutine resumes on the next frame after Update, unlike Unity, which resumes it after
    /// the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_IsDone = () => true;
        public bool isDone => m_IsDone();
        /// <summary>
        /// Progress is only 0 or 1 in this stub, unlike Unity, which reports values in between
        /// while loading and holds at 0.9 when scene activation is off.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// Stored but never read in this stub, unlike Unity, where setting it to false keeps a
        /// loaded scene from activating until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// Removing a handler does nothing in this stub, unlike Unity, which unsubscribes it. A
        /// handler added after the operation is done runs on the next frame through a frame hook
        /// here, while Unity calls it at once.
        /// </summary>
        public event Action<AsyncOperation> completed { add { Player.WhenDone(this, value); } remove { } }
    }
}
