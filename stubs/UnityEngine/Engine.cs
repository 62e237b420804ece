// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives. One Engine.Step()
// advances one frame: fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Start, Update, coroutines,
// LateUpdate, end of frame, destroys. Messages are found by reflection on the most-derived declaration.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Counts frames of FrameLength, not the wall clock that Unity reads.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;
        internal static bool inFixedStep;
        internal static float frameDeltaScaled, fixedAccumulator;
    }

    public static class Engine
    {
        /// <summary>Length of one frame of the loop, in unscaled seconds.</summary>
        public static float FrameLength = 1f / 60f;
        /// <summary>Exceptions thrown by the game's messages and coroutines (logged, as the engine does, and kept).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Raised at the end of every frame, after destroys: the host's hook (e.g. for animation events).</summary>
        public static event Action FrameEnded;
        internal static event Action PhysicsStep;
        internal static event Action FrameSimulation;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly HashSet<Component> awoken = new HashSet<Component>();
        internal static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        internal static readonly HashSet<Component> started = new HashSet<Component>();

        /// <summary>Empties the world: every object, scene, coroutine and time counter (the host's fresh start).</summary>
        public static void Reset(string firstSceneName = "Logo")
        {
            foreach (GameObject go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList())
            {
                try { DestroyNow(go); }
                catch (Exception) { }
            }
            Application.ResetQuit();
            Random.Reseed();
            FrameEnded = null;
            gameObjects.Clear(); coroutines.Clear(); destroyQueue.Clear();
            awoken.Clear(); enabledCalled.Clear(); started.Clear(); Exceptions.Clear();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.fixedTime = Time.fixedUnscaledTime = 0f;
            Time.fixedAccumulator = 0f; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; Time.frameCount = 0;
            SceneManager.ResetScenes(firstSceneName);
            Physics2D.ResetWorld();
            ResetHooks?.Invoke();
        }

        /// <summary>Stand-ins that keep static state register here to be emptied by Reset.</summary>
        public static event Action ResetHooks;

        /// <summary>Advances the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Advances frames until the condition holds (checked before each frame); false if maxFrames ran out.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameLength;
            Time.unscaledTime += FrameLength;
            // Every frame lasts exactly FrameLength, whatever time really passed, where Unity
            // measures each frame's duration.
            Time.deltaTime = FrameLength * Time.timeScale;
            SceneManager.ProcessPending();
            RunStarts();
            Time.fixedAccumulator += Time.deltaTime;
            float frameTime = Time.time + Time.deltaTime;
            // Fixed steps per frame have no cap, unlike Unity's maximumDeltaTime; at timeScale 1
            // with 1/60 s frames against 0.02 s steps the accumulator gives zero or one step per
            // frame (0.0167, then 0.0333 runs one step and keeps 0.0133).
            while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1E-6f && Time.fixedDeltaTime > 0f)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.time = Time.fixedTime = Time.fixedTime + Time.fixedDeltaTime;
                Time.fixedUnscaledTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke();
                ResumeCoroutines(WaitKind.Fixed);
                Time.inFixedStep = false;
            }
            Time.time = frameTime;
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(WaitKind.Frame);
            FrameSimulation?.Invoke();
            Broadcast("LateUpdate");
            ResumeCoroutines(WaitKind.EndOfFrame);
            ProcessDestroys();
            FrameEnded?.Invoke();
        }

        // ---- objects and messages ----

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<GameObject> RootsOfScene(int handle) => AllGameObjects().Where(g => g.transform.parent == null && g.sceneHandle == handle);

        internal static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (messages.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
                if (found != null) break;
            }
            messages[key] = found;
            return found;
        }

        /// <summary>Sends a message to one object, as the engine would; an exception is logged and kept.</summary>
        public static object Send(object target, string name, params object[] args)
        {
            MethodInfo m = FindMessage(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = FindMessage(target.GetType(), name, 0); args = new object[0]; }
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, args.Length == 0 ? null : args);
                // Any message that returns an IEnumerator is run as a coroutine, where Unity
                // allows this only for Start and certain event messages, not for Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in gameObjects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                // Components are called in the order they were created and added, with no script
                // execution order as Unity's settings would apply.
                foreach (Component c in go.components.ToList())
                    if (!c.destroyed && started.Contains(c) && (!(c is Behaviour b) || b.enabledValue) && go.activeInHierarchy)
                        Send(c, message);
            }
        }

        /// <summary>Sends a message to every active, enabled component of a GameObject (SendMessage).</summary>
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToList())
                if (!c.destroyed && (!(c is Behaviour b) || b.enabledValue) && go.activeInHierarchy) Send(c, message, args);
        }

        static void RunStarts()
        {
            foreach (GameObject go in gameObjects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (c.destroyed || started.Contains(c) || !awoken.Contains(c) || (c is Behaviour b && !b.enabledValue) || !go.activeInHierarchy) continue;
                    started.Add(c);
                    Send(c, "Start");
                }
            }
        }

        internal static void Awaken(Component c)
        {
            if (c.destroyed || awoken.Contains(c)) return;
            awoken.Add(c);
            Send(c, "Awake");
            if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabledValue) && !enabledCalled.Contains(c))
            {
                enabledCalled.Add(c);
                Send(c, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject root, bool active)
        {
            foreach (Transform t in root.transform.Walk().ToList())
            {
                GameObject go = t.gameObject;
                if (go.destroyed) continue;
                if (active)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (!go.activeInHierarchy) break;
                        if (!awoken.Contains(c)) Awaken(c);
                        else if ((!(c is Behaviour b) || b.enabledValue) && !enabledCalled.Contains(c) && !c.destroyed)
                        {
                            enabledCalled.Add(c);
                            Send(c, "OnEnable");
                        }
                    }
                }
                else
                {
                    if (!go.activeSelf && go != root) continue;
                    foreach (Component c in go.components.ToList())
                    {
                        if (enabledCalled.Remove(c)) Send(c, "OnDisable");
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy || !awoken.Contains(b)) return;
            if (b.enabledValue && enabledCalled.Add(b)) Send(b, "OnEnable");
            else if (!b.enabledValue && enabledCalled.Remove(b)) Send(b, "OnDisable");
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) if (Object.Alive(d.obj)) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    var tree = go.transform.Walk().Select(t => t.gameObject).ToList();
                    if (go.activeInHierarchy) ActivationChanged(go, false);
                    foreach (GameObject g in tree)
                        foreach (Component c in g.components.ToList()) DestroyComponent(c, false);
                    go.transform.DetachFromParent();
                    foreach (GameObject g in tree) g.destroyed = true;
                    gameObjects.RemoveAll(g => g.destroyed);
                    break;
                case Transform _:
                    DestroyNow(((Component)obj).gameObject);
                    break;
                case Component c:
                    DestroyComponent(c, true);
                    break;
                default:
                    if (obj is ScriptableObject) Send(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c, bool remove)
        {
            if (c.destroyed) return;
            if (enabledCalled.Remove(c)) Send(c, "OnDisable");
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            if (awoken.Remove(c)) Send(c, "OnDestroy");
            started.Remove(c);
            c.destroyed = true;
            if (remove) c.gameObject.components.Remove(c);
        }

        // ---- coroutines ----

        internal enum WaitKind { None, Frame, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            // A coroutine that ended without yielding gives no handle, as in the engine.
            return co.done ? null : co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == owner && c.stack.Contains(routine)).ToList()) StopCoroutine(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => (object)c.owner == owner).ToList()) StopCoroutine(co);
        }

        static void ResumeCoroutines(WaitKind phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { StopCoroutine(co); continue; }
                if (co.Ready(phase)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); StopCoroutine(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { StopCoroutine(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.Wait(y);
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingFor;
        Engine.WaitKind kind;
        float until;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Wait(object y)
        {
            waitingFor = y;
            frame = Time.frameCount;
            switch (y)
            {
                case WaitForFixedUpdate _: kind = Engine.WaitKind.Fixed; break;
                case WaitForEndOfFrame _: kind = Engine.WaitKind.EndOfFrame; break;
                case WaitForSeconds w: kind = Engine.WaitKind.Frame; until = Time.time + w.seconds; break;
                case WaitForSecondsRealtime r: kind = Engine.WaitKind.Frame; until = Time.unscaledTime + r.waitTime; break;
                default: kind = Engine.WaitKind.Frame; break;
            }
        }

        internal bool Ready(Engine.WaitKind phase)
        {
            if (phase != kind) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= until - 1E-5f;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= until - 1E-5f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _: return true;
                default: return frame < Time.frameCount;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float end = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { if (end < 0f) end = Time.unscaledTime + waitTime; if (Time.unscaledTime < end) return true; end = -1f; return false; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; progress = 1f; completed?.Invoke(this); }
    }
}
