// Stand-in for the engine's player loop: the frame loop that the start and the tests drive (one frame per call),
// coroutines, Invoke, timed destruction and the blank placeholders that a wired scene would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Invocation
        {
            public string MethodName;
            public float DueTime;
            public float RepeatRate;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> animators = new List<Animator>();
        static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        static readonly Queue<Action> mainThreadQueue = new Queue<Action>();

        /// <summary>Game seconds that one frame lasts (before Time.timeScale).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, animators, LateUpdate, end of frame, destruction.</summary>
        public static void Frame()
        {
            // Each frame moves the clock by the fixed FrameTime, so time here is simulated; Unity
            // measures the real time that each frame took.
            Time.Advance(FrameTime);
            WebTransfer.WaitForPending((int)(FrameTime * 1000f));
            lock (mainThreadQueue)
                while (mainThreadQueue.Count > 0) mainThreadQueue.Dequeue()();
            foreach (var b in Live())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.CallMethod("Start");
                }
            }
            // FixedUpdate runs exactly once per frame in this stub. Unity runs it zero or more
            // times per frame, once for each elapsed Time.fixedDeltaTime step.
            foreach (var b in Live()) if (b.isActiveAndEnabled) b.CallMethod("FixedUpdate");
            Physics.Advance(Time.deltaTime);
            foreach (var b in Live()) if (b.isActiveAndEnabled && b.started) b.CallMethod("Update");
            foreach (var b in Live()) RunInvocations(b);
            foreach (var s in scheduled.Where(s => s.Key <= Time.time).ToList())
            {
                scheduled.Remove(s);
                s.Value();
            }
            foreach (var b in Live())
                foreach (var co in b.Coroutines.ToArray())
                    if (!co.AtEndOfFrame) co.Step();
            foreach (var a in animators.ToArray()) a.Step(Time.deltaTime);
            foreach (var b in Live()) if (b.isActiveAndEnabled && b.started) b.CallMethod("LateUpdate");
            foreach (var co in endOfFrame.ToArray())
            {
                endOfFrame.Remove(co);
                co.AtEndOfFrame = false;
                co.Step();
            }
            foreach (var o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
            Input.EndFrame();
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames)
        {
            for (var i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or the frame count runs out; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Creates an object of the boot scene: its components get blank placeholders in their
        /// null inspector fields of engine types, as a wired scene would.</summary>
        public static GameObject SceneObject(string name, params Type[] components)
        {
            var go = new GameObject(name) { isSceneObject = true };
            go.SetActive(false);
            foreach (var c in components) go.AddComponent(c);
            go.SetActive(true);
            return go;
        }

        /// <summary>Creates an object of the boot scene with one component whose inspector fields the
        /// caller sets before the component wakes, as the scene's saved values are.</summary>
        public static T SceneObject<T>(string name, Action<T> inspector) where T : Component
        {
            var go = new GameObject(name) { isSceneObject = true };
            go.SetActive(false);
            var c = go.AddComponent<T>();
            inspector?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>Creates a prefab asset the scene references: an inactive object, wired as scene objects are,
        /// whose instances (Object.Instantiate) are wired as it is.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name) { isSceneObject = true, isPrefabAsset = true };
            go.SetActive(false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>Marks a prefab asset as saved active: it stays dormant, its instances are active.</summary>
        public static GameObject SavedActive(GameObject prefab)
        {
            prefab.instancesActive = true;
            return prefab;
        }

        /// <summary>Empties the scene and the loop, for a fresh start (tests).</summary>
        public static void Reset()
        {
            // As the engine unloads a scene: a script's fault in OnDisable/OnDestroy is logged, the unload goes on.
            foreach (var go in GameObject.All.ToArray())
            {
                if (go.transform.parent != null) continue;
                try { Object.DestroyImmediate(go); }
                catch (Exception e) { Debug.LogException(e); }
            }
            GameObject.All.Clear();
            behaviours.Clear();
            animators.Clear();
            scheduled.Clear();
            destroyQueue.Clear();
            endOfFrame.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
            Time.Reset();
            Physics.Reset();
            Input.Reset();
        }

        /// <summary>Queues work from another thread to run at the start of the next frame.</summary>
        public static void RunOnMainThread(Action action)
        {
            lock (mainThreadQueue) mainThreadQueue.Enqueue(action);
        }

        static List<MonoBehaviour> Live() { return behaviours.Where(b => !b.destroyed).ToList(); }

        internal static void Register(MonoBehaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
        internal static void Register(Animator a) { if (!animators.Contains(a)) animators.Add(a); }
        internal static void Schedule(float time, Action action) { scheduled.Add(new KeyValuePair<float, Action>(time, action)); }
        internal static void DestroyAtFrameEnd(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        internal static void WaitForEndOfFrame(Coroutine co) { co.AtEndOfFrame = true; endOfFrame.Add(co); }

        static void RunInvocations(MonoBehaviour b)
        {
            foreach (var inv in b.Invocations.ToArray())
            {
                if (inv.DueTime > Time.time || b.destroyed) continue;
                if (inv.RepeatRate > 0f) inv.DueTime += inv.RepeatRate;
                else b.Invocations.Remove(inv);
                if (b.isActiveAndEnabled || inv.RepeatRate <= 0f) b.CallMethod(inv.MethodName);
            }
        }

        internal static bool CanPlaceHold(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && type.Assembly == typeof(Object).Assembly && type != typeof(Transform);
        }

        /// <summary>Gives the null inspector fields of engine types a blank placeholder.</summary>
        internal static void Wire(Component c)
        {
            Wire(c, c.gameObject, 3);
        }

        /// <summary>Also the [Serializable] classes the component holds, which the scene saves with it.</summary>
        static void Wire(object target, GameObject owner, int depth)
        {
            for (var type = target.GetType(); type != null && type != typeof(object) && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var serialized = f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), false) : f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsInitOnly) continue;
                    var value = f.GetValue(target);
                    var ft = f.FieldType;
                    if (value == null && !(target is Component) && (ft.IsArray || ft == typeof(string)
                        || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                    {
                        f.SetValue(target, ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                    }
                    else if (value == null && typeof(Object).IsAssignableFrom(ft))
                    {
                        var blank = Placeholder(ft, owner, f.Name);
                        if (blank != null) f.SetValue(target, blank);
                    }
                    else if (depth > 1 && ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !ft.IsArray && !ft.IsGenericType && ft != typeof(string)
                        && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(Object).IsAssignableFrom(ft)
                        && (ft.Assembly == target.GetType().Assembly || ft.Assembly == typeof(Object).Assembly))
                    {
                        if (value == null)
                        {
                            var ctor = ft.GetConstructor(Type.EmptyTypes);
                            if (ctor == null) continue;
                            value = ctor.Invoke(null);
                            f.SetValue(target, value);
                        }
                        if (ft.Assembly != typeof(Object).Assembly) Wire(value, owner, depth - 1);
                    }
                }
            }
        }

        static object Placeholder(Type type, GameObject owner, string name)
        {
            if (type.Assembly != typeof(Object).Assembly || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name) { isSceneObject = true };
                go.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform)) return go.transform;
                return go.AddComponent(type);
            }
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var o = (Object)ctor.Invoke(null);
            o.name = name;
            return o;
        }

        internal static bool IsSceneObject(GameObject go) { return go != null && go.isSceneObject; }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>A running coroutine; as an IEnumerator it goes on until the coroutine ends, so callers that keep it as one wait for it.</summary>
    public sealed class Coroutine : YieldInstruction, IEnumerator
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal string methodName;
        internal bool AtEndOfFrame;
        object waitingOn;
        float waitUntil;
        public bool IsDone { get; private set; }
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !IsDone; }
        void IEnumerator.Reset() { }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            IsDone = true;
            owner.Coroutines.Remove(this);
        }

        internal void Step()
        {
            if (IsDone) return;
            if (waitingOn is WaitForSeconds && Time.time < waitUntil) return;
            if (waitingOn is Coroutine co && !co.IsDone) return;
            if (waitingOn is AsyncOperation op && !op.isDone) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (IsDone) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine))
                {
                    stack.Push(nested);
                    if (nested is CustomYieldInstruction) return;
                    continue;
                }
                if (y is WaitForSeconds w) { waitingOn = w; waitUntil = Time.time + w.Seconds; }
                else if (y is WaitForEndOfFrame) EngineLoop.WaitForEndOfFrame(this);
                else if (y is Coroutine c) { waitingOn = c; if (c.IsDone) continue; }
                else if (y is AsyncOperation a) { waitingOn = a; if (a.isDone) continue; }
                // A yielded WaitForFixedUpdate is not singled out, so it resumes like a plain
                // yield in the next frame's coroutine pass, after Update. Unity resumes it just
                // after the next physics step.
                return;
            }
            Stop();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// An operation counts as done from the start here, and progress is only 0 or 1. Unity's
        /// operations report intermediate progress while they load.
        /// </summary>
        public virtual bool isDone { get; internal set; } = true;
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// The flag is stored but never read, so setting it to false holds nothing back. In Unity a
        /// scene load waits at 0.9 progress until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Realtime here is the simulated unscaled clock that Frame advances, so
        /// WaitForSecondsRealtime also counts simulated frames. Unity reads the wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Only EngineLoop.Reset zeroes this, since it simply returns Time.time. Unity restarts it
        /// whenever a level loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// The fixed clock equals Time.time rather than advancing in fixedDeltaTime steps as
        /// Unity's does.
        /// </summary>
        public static float fixedTime { get { return time; } }
        /// <summary>
        /// No smoothing is applied: the raw deltaTime comes back, unlike Unity's averaged value.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            maximumDeltaTime = 1f / 3f;
            frameCount = 0;
        }
    }
}
