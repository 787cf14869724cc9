// Stand-in for Unity's MonoBehaviour, its lifecycle calls, coroutines and the frame loop, on a simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledCalled;
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                // Unity reports this as an error, while the stub writes it with Debug.Log.
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(routine, this);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Lifecycle.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.finished = true;
            coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.finished = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName));
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly MonoBehaviour _owner;
        private Func<bool> _wait;
        internal bool finished;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner)
        {
            _stack.Push(routine);
            _owner = owner;
        }

        internal void Step()
        {
            while (!finished)
            {
                if (_wait != null)
                {
                    if (_wait()) return;
                    _wait = null;
                }
                var top = _stack.Peek();
                bool next;
                try
                {
                    next = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    finished = true;
                    _owner.coroutines.Remove(this);
                    return;
                }
                if (!next)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        finished = true;
                        _owner.coroutines.Remove(this);
                        return;
                    }
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    case null:
                        _wait = OneFrame();
                        return;
                    case WaitForSeconds w:
                        float until = Time.time + w.seconds;
                        _wait = () => Time.time < until;
                        return;
                    case Coroutine c:
                        _wait = () => !c.finished;
                        return;
                    case CustomYieldInstruction y:
                        _wait = () => y.keepWaiting;
                        return;
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    default:
                        _wait = OneFrame();
                        return;
                }
            }
        }

        private static Func<bool> OneFrame()
        {
            int frame = Time.frameCount;
            return () => Time.frameCount == frame;
        }
    }

    public static class Time
    {
        internal static double time_;
        internal static double realtime_;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Unity's fixedDeltaTime can be set and defaults to 0.02, whereas here it is the read-only
        /// frame time.
        /// </summary>
        public static float fixedDeltaTime { get { return EngineLoop.FrameTime; } }
        public static float time { get { return (float)time_; } }
        public static float realtimeSinceStartup { get { return (float)realtime_; } }
        public static int frameCount { get; internal set; }
    }

    // The host's hook into the engine: runs the frames of the simulated clock.
    public static class EngineLoop
    {
        public static float FrameTime = 1f / 30f;
        internal static event Action AfterUpdate;

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.realtime_ += FrameTime;
            Time.time_ += Time.deltaTime;

            var list = Lifecycle.behaviours.ToArray();
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled && !mb.started)
                {
                    mb.started = true;
                    Lifecycle.Call(mb, "Start");
                }
            }
            foreach (var mb in list)
            {
                // Unity runs FixedUpdate zero or more times per frame on its own fixed step, but
                // this stub runs it exactly once per frame.
                if (mb.isActiveAndEnabled) Lifecycle.Call(mb, "FixedUpdate");
            }
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
            }
            foreach (var mb in list)
            {
                if (mb.destroyed) continue;
                foreach (var c in mb.coroutines.ToArray()) c.Step();
                foreach (var inv in mb.invokes.ToArray())
                {
                    if (inv.Key > Time.time || !mb.isActiveAndEnabled) continue;
                    mb.invokes.Remove(inv);
                    Lifecycle.Call(mb, inv.Value);
                }
            }
            foreach (var mb in list)
            {
                if (mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
            }
            try
            {
                AfterUpdate?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            Lifecycle.behaviours.RemoveAll(b => b.destroyed);
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo method = null;
            for (var t = type; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            }
            _methods[(type, name)] = method;
            return method;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var method = FindMethod(mb.GetType(), name);
            if (method == null) return;
            try
            {
                var result = method.Invoke(mb, null);
                if (result is IEnumerator routine && name == "Start") mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity: a script's exception is logged and the frame goes on
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            if (GameObject.deferDepth > 0)
            {
                if (!GameObject.deferred.Contains(go)) GameObject.deferred.Add(go);
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (active && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (active && mb.enabled && !mb.enabledCalled && go.activeInHierarchy)
                {
                    mb.enabledCalled = true;
                    Call(mb, "OnEnable");
                }
                else if ((!active || !mb.enabled) && mb.enabledCalled)
                {
                    Disable(mb, false);
                }
                if (!active) mb.StopAllCoroutines();
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Disable(MonoBehaviour mb, bool destroy)
        {
            if (mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Call(mb, "OnDisable");
            }
            if (destroy)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.destroyed = true;
            }
        }

        internal static void FlushDeferred()
        {
            if (GameObject.deferDepth > 0) return;
            var list = GameObject.deferred.ToArray();
            GameObject.deferred.Clear();
            foreach (var go in list)
            {
                if (go.transform.parent == null || !list.Contains(go.transform.parent.gameObject)) Refresh(go);
            }
        }
    }
}
