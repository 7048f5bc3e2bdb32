// Stand-in for Unity's player loop: lifecycle messages, coroutines, Invoke, Destroy, plus Time and Input (Unity is not on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_deltaTime, s_unscaledDeltaTime, s_time, s_unscaledTime, s_fixedTime, s_timeScale = 1f;
        internal static int s_frameCount;
        internal static bool s_inFixed;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float time => s_inFixed ? s_fixedTime : s_time;
        public static float unscaledTime => s_unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(0f, value); }
        public static int frameCount => s_frameCount;
        internal static void Reset() { s_deltaTime = s_unscaledDeltaTime = s_time = s_unscaledTime = s_fixedTime = 0; s_timeScale = 1; s_frameCount = 0; s_inFixed = false; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_resumeFrame;
        internal float m_resumeTime;
        internal bool m_done;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        public bool isDone => m_done;
        internal void Complete() { m_done = true; }
    }

    /// <summary>
    /// Holds only None, Space and the mouse buttons, with Unity's numbers; Unity's KeyCode has a
    /// member for every key.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Space = 32,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        internal static readonly Queue<(bool mouse, int code)> s_queue = new Queue<(bool, int)>();
        internal static readonly HashSet<(bool, int)> s_down = new HashSet<(bool, int)>(), s_up = new HashSet<(bool, int)>(), s_held = new HashSet<(bool, int)>();
        internal static Vector3 s_mousePosition;
        /// <summary>Mouse button 0 stays held from its press until this is cleared (Host.MouseDown/MouseUp).</summary>
        internal static bool s_mouseHeld;
        /// <summary>
        /// Input here comes only from the Host queue, not from devices as in Unity. Each frame at
        /// most one queued press goes down, and every key or button held since the last frame goes
        /// up, except mouse button 0 while s_mouseHeld is set. A queued press that matches one
        /// going up this frame waits a frame, so two taps in a row give separate down and up
        /// frames.
        /// </summary>
        internal static void BeginFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (var h in s_held) if (!s_mouseHeld || h != (true, 0)) s_up.Add(h);
            s_held.ExceptWith(s_up);
            if (s_queue.Count > 0 && !s_up.Contains(s_queue.Peek()))
            {
                var e = s_queue.Dequeue(); s_down.Add(e); s_held.Add(e);
            }
        }
        internal static void Reset() { s_queue.Clear(); s_down.Clear(); s_up.Clear(); s_held.Clear(); s_mousePosition = Vector3.zero; s_mouseHeld = false; }
        public static Vector3 mousePosition => s_mousePosition;
        public static bool GetMouseButtonDown(int button) => s_down.Contains((true, button));
        public static bool GetMouseButtonUp(int button) => s_up.Contains((true, button));
        public static bool GetKeyDown(KeyCode key) => s_down.Contains((false, (int)key)) || key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 && GetMouseButtonDown(key - KeyCode.Mouse0);
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>The engine core: scene registry, lifecycle, coroutines, invokes and destroys.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_destroys = new List<(Object, float)>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Dictionary<Type, object> s_typeCache = new Dictionary<Type, object>();
        static int s_version;
        internal static bool s_inEndOfFrame;

        class InvokeEntry { public MonoBehaviour mb; public string name; public float due; public float repeat; public int frame; }

        internal static void RegisterObject(GameObject go) => SceneObjects.Add(go);
        internal static void RegisterComponent(Component c)
        {
            Components.Add(c); s_version++; s_typeCache.Clear();
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
        }
        internal static void ReplaceComponent(Component old, Component now)
        {
            int i = Components.IndexOf(old); if (i >= 0) Components[i] = now; s_typeCache.Clear();
        }

        /// <summary>Live scene components of type T (any active state), in creation order.</summary>
        internal static T[] All<T>() where T : class
        {
            if (s_typeCache.TryGetValue(typeof(T), out var o)) return (T[])o;
            var arr = Components.OfType<T>().ToArray();
            s_typeCache[typeof(T)] = arr;
            return arr;
        }

        // ---------- messages ----------
        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus, OnApplicationQuit, OnTriggerEnter2D, OnTriggerExit2D, OnTriggerStay2D, OnRenderImage, Count }
        static readonly Dictionary<Type, MethodInfo[]> s_methods = new Dictionary<Type, MethodInfo[]>();
        const BindingFlags All_ = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo[] Methods(Type t)
        {
            if (s_methods.TryGetValue(t, out var m)) return m;
            m = new MethodInfo[(int)Msg.Count];
            for (int i = 0; i < m.Length; i++)
            {
                var msg = (Msg)i;
                int max = msg == Msg.OnRenderImage ? 2 : msg >= Msg.OnApplicationPause && msg != Msg.OnApplicationQuit ? 1 : 0;
                m[i] = FindMethod(t, msg.ToString(), max);
            }
            s_methods[t] = m;
            return m;
        }
        internal static MethodInfo FindMethod(Type t, string name, int maxParams = 1)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(All_))
                    if (mi.Name == name && mi.GetParameters().Length <= maxParams && !mi.IsGenericMethodDefinition) return mi;
            return null;
        }

        internal static object Call(Object target, MethodInfo mi, object arg = null)
        {
            if (mi == null) return null;
            try
            {
                return mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }
        internal static object Send(MonoBehaviour mb, Msg msg, object arg = null) => Call(mb, Methods(mb.GetType())[(int)msg], arg);
        internal static bool SendByName(object target, string name, object arg)
        {
            var mi = FindMethod(target.GetType(), name);
            if (mi == null) return false;
            try { mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            return true;
        }

        // ---------- activation ----------
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.m_components.ToArray())
            {
                if (!Object.IsAlive(c) || !go.activeInHierarchy) return;
                EnableComponent(c, true);
            }
            foreach (var ch in go.transform.m_children.ToArray())
                if (ch.gameObject.m_activeSelf && Object.IsAlive(ch)) Activate(ch.gameObject);
        }

        internal static void EnableComponent(Component c, bool awake)
        {
            var go = c.gameObject;
            if (c is MonoBehaviour mb)
            {
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Send(mb, Msg.Awake);
                    if (!Object.IsAlive(mb) || !go.activeInHierarchy) return;
                }
                if (mb.enabled && !mb.m_onEnableCalled)
                {
                    mb.m_onEnableCalled = true;
                    if (!mb.m_started && !mb.m_startPending) { mb.m_startPending = true; s_pendingStart.Add(mb); }
                    Send(mb, Msg.OnEnable);
                }
            }
            else if (!(c is Behaviour b) || b.enabled) c.EngineEnable();
        }

        internal static void DisableComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_onEnableCalled) { mb.m_onEnableCalled = false; Send(mb, Msg.OnDisable); }
            }
            else c.EngineDisable();
        }

        internal static void Deactivate(GameObject go)
        {
            // go (and its subtree) just stopped being active in the hierarchy
            foreach (var c in go.m_components.ToArray())
            {
                if (!Object.IsAlive(c)) continue;
                DisableComponent(c);
                if (c is MonoBehaviour mb) foreach (var co in mb.m_coroutines.ToArray()) StopCoroutine(co);
            }
            foreach (var ch in go.transform.m_children.ToArray())
                if (ch.gameObject.m_activeSelf) Deactivate(ch.gameObject);
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object o, float t)
        {
            foreach (var d in s_destroys) if (ReferenceEquals(d.obj, o)) return;
            s_destroys.Add((o, Time.time + Math.Max(0, t)));
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.IsAlive(o)) return;
            switch (o)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.transform.m_parent?.m_children.Remove(go.transform);
                    go.transform.m_parent = null;
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead."); break;
                case Component c:
                    if (c.gameObject.activeInHierarchy) DisableComponent(c);
                    if (c is MonoBehaviour mb) { foreach (var co in mb.m_coroutines.ToArray()) StopCoroutine(co); if (mb.m_awoken) Send(mb, Msg.OnDestroy); CancelInvoke(mb, null); }
                    c.m_destroyed = true;
                    c.gameObject.m_components.Remove(c);
                    Unregister(c);
                    break;
                default:
                    o.m_destroyed = true; break;
            }
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && Object.IsAlive(mb))
                {
                    foreach (var co in mb.m_coroutines.ToArray()) StopCoroutine(co);
                    CancelInvoke(mb, null);
                    if (mb.m_awoken) Send(mb, Msg.OnDestroy);
                }
            foreach (var ch in go.transform.m_children.ToArray()) if (Object.IsAlive(ch)) DestroyTree(ch.gameObject);
            go.m_destroyed = true;
            foreach (var c in go.m_components) { c.m_destroyed = true; Unregister(c); }
            SceneObjects.Remove(go);
        }
        static void Unregister(Component c)
        {
            if (Components.Remove(c)) { s_version++; s_typeCache.Clear(); }
            if (c is MonoBehaviour mb) s_behaviours.Remove(mb);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!Object.IsAlive(mb) || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{(Object.IsAlive(mb) ? mb.name : "null")}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = mb };
            co.m_stack.Push(routine);
            mb.m_coroutines.Add(co);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutine(Coroutine co)
        {
            if (co.m_done) return;
            co.m_done = true;
            co.m_owner?.m_coroutines.Remove(co);
        }
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                if (!Object.IsAlive(co.m_owner)) { StopCoroutine(co); return; }
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_owner); StopCoroutine(co); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { StopCoroutine(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator ie && !(y is CustomYieldInstruction)) { co.m_stack.Push(ie); continue; }
                co.m_wait = y;
                co.m_resumeFrame = Time.s_frameCount + 1;
                if (y is WaitForSeconds ws) co.m_resumeTime = Time.s_time + ws.m_Seconds;
                else if (y is WaitForEndOfFrame) co.m_resumeFrame = s_inEndOfFrame ? Time.s_frameCount + 1 : Time.s_frameCount;
                return;
            }
        }
        static bool Ready(Coroutine co, int phase)
        {
            // phase 0: after Update; 1: end of frame; 2: after a fixed step
            switch (co.m_wait)
            {
                case WaitForEndOfFrame _: return phase == 1 && Time.s_frameCount >= co.m_resumeFrame;
                case WaitForFixedUpdate _: return phase == 2;
                case WaitForSeconds _: return phase == 0 && Time.s_frameCount >= co.m_resumeFrame && Time.s_time >= co.m_resumeTime - 1e-5f;
                case Coroutine other: return phase == 0 && other.m_done;
                case AsyncOperation op: return phase == 0 && op.isDone;
                case CustomYieldInstruction cy: return phase == 0 && !cy.keepWaiting;
                default: return phase == 0 && Time.s_frameCount >= co.m_resumeFrame;
            }
        }
        static void RunCoroutines(int phase)
        {
            s_coroutines.RemoveAll(c => c.m_done);
            foreach (var co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co, phase)) Step(co);
        }

        // ---------- invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), name, 0) == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return; }
            s_invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.s_time + Math.Max(0, time), repeat = repeat, frame = Time.s_frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_invokes.RemoveAll(e => ReferenceEquals(e.mb, mb) && (name == null || e.name == name));
        static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (!Object.IsAlive(e.mb)) { s_invokes.Remove(e); continue; }
                if (e.frame >= Time.s_frameCount || Time.s_time < e.due - 1e-5f) continue;
                if (e.repeat > 0) e.due += e.repeat; else s_invokes.Remove(e);
                Call(e.mb, FindMethod(e.mb.GetType(), e.name, 0));
            }
        }

        // ---------- frame ----------
        static float s_fixedAcc;
        /// <summary>
        /// A frame runs only when called, and it advances by the dt the caller passes, such as
        /// Host.FrameTime (1/60 s by default), where Unity measures real elapsed time.
        /// </summary>
        internal static void Frame(float dt)
        {
            Time.s_frameCount++;
            Time.s_unscaledDeltaTime = dt;
            Time.s_unscaledTime += dt;
            Time.s_deltaTime = Math.Min(dt, Time.maximumDeltaTime) * Time.s_timeScale;
            Time.s_time += Time.s_deltaTime;
            Input.BeginFrame();

            RunStarts();

            if (Time.s_timeScale > 0)
            {
                s_fixedAcc += Time.s_deltaTime;
                float fdt = Time.fixedDeltaTime;
                int guard = 0;
                while (s_fixedAcc >= fdt - 1e-6f && guard++ < 50)
                {
                    s_fixedAcc -= fdt;
                    Time.s_fixedTime += fdt;
                    Time.s_inFixed = true;
                    try
                    {
                        foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && mb.isActiveAndEnabled) Send(mb, Msg.FixedUpdate);
                        Physics2DWorld.Step(fdt);
                        RunCoroutines(2);
                    }
                    finally { Time.s_inFixed = false; }
                }
            }

            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && mb.isActiveAndEnabled) Send(mb, Msg.Update);
            RunInvokes();
            RunCoroutines(0);
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && mb.isActiveAndEnabled) Send(mb, Msg.LateUpdate);
            // OnGUI is sent once per frame here, whereas Unity calls it once per GUI event,
            // usually several times a frame (layout, then repaint and input events).
            foreach (var mb in s_behaviours.ToArray()) if (mb.m_started && mb.isActiveAndEnabled) Send(mb, Msg.OnGUI);
            s_inEndOfFrame = true;
            try { RunCoroutines(1); } finally { s_inEndOfFrame = false; }
            RunDestroys();
        }

        static void RunStarts()
        {
            for (int round = 0; round < 10 && s_pendingStart.Count > 0; round++)
            {
                var list = s_pendingStart.ToArray();
                s_pendingStart.Clear();
                foreach (var mb in list)
                {
                    mb.m_startPending = false;
                    if (!Object.IsAlive(mb) || mb.m_started) continue;
                    if (!mb.isActiveAndEnabled) continue; // re-queued on next OnEnable
                    mb.m_started = true;
                    // As Unity does on a phone, a starting script hears that the app has focus and is not paused.
                    Send(mb, Msg.OnApplicationFocus, true);
                    Send(mb, Msg.OnApplicationPause, false);
                    if (!Object.IsAlive(mb) || !mb.isActiveAndEnabled) continue;
                    var mi = Methods(mb.GetType())[(int)Msg.Start];
                    var r = Call(mb, mi);
                    if (r is IEnumerator e && Object.IsAlive(mb) && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
                }
            }
        }

        static void RunDestroys()
        {
            var now = Time.s_time;
            var due = s_destroys.Where(d => d.time <= now + 1e-5f).ToList();
            s_destroys.RemoveAll(d => d.time <= now + 1e-5f);
            foreach (var d in due) DestroyNow(d.obj);
            s_destroys.RemoveAll(d => !Object.IsAlive(d.obj));
        }

        internal static void SendAll(Msg msg, object arg)
        {
            foreach (var mb in s_behaviours.ToArray()) if (mb.isActiveAndEnabled) Send(mb, msg, arg);
        }

        internal static void Reset()
        {
            foreach (var go in SceneObjects.ToArray()) if (Object.IsAlive(go) && go.transform.m_parent == null) { try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); } }
            foreach (var go in SceneObjects.ToArray()) go.m_destroyed = true;
            foreach (var c in Components) c.m_destroyed = true;
            SceneObjects.Clear(); Components.Clear(); s_behaviours.Clear(); s_pendingStart.Clear(); s_coroutines.Clear();
            s_destroys.Clear(); s_invokes.Clear(); s_typeCache.Clear(); s_fixedAcc = 0;
            Physics2DWorld.Reset();
        }
    }
}
