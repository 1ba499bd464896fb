// Plain stand-in for Unity's engine (UnityEngine and its namespaces), not Unity itself: only the
// members the game's scripts call, and a plain runtime (scenes, frames, script messages, awaits,
// audio playheads) so that the start program (host/) and the tests can run the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) => menuItem = itemName;
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
    public class DefaultExecutionOrder : Attribute
    {
        public readonly int order;
        public DefaultExecutionOrder(int order) => this.order = order;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0, 0);
        public static Vector2 up => new(0, 1);
        public static Vector2 down => new(0, -1);
        public static Vector2 left => new(-1, 0);
        public static Vector2 right => new(1, 0);
    }

    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public record struct Vector3Int(int x, int y, int z = 0)
    {
        public static Vector3Int zero => new(0, 0, 0);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        /// <summary>Degrees, applied about z, then x, then y, as Unity does.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            static Quaternion Axis(float deg, int axis)
            {
                float s = MathF.Sin(deg * MathF.PI / 360), c = MathF.Cos(deg * MathF.PI / 360);
                return new(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0, c);
            }
            return Axis(y, 1) * Axis(x, 0) * Axis(z, 2);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t,
                a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Sin(float f) => MathF.Sin(f);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Exp(float power) => MathF.Exp(power);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Random
    {
        private static System.Random _random = new();
        /// <summary>
        /// A given seed produces different numbers than it would in Unity, because this wraps
        /// System.Random, whose sequence is not Unity's.
        /// </summary>
        public static void InitState(int seed) => _random = new System.Random(seed);
        /// <summary>Ints: max is excluded, and min is returned when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
        /// <summary>
        /// NextDouble never returns 1, whereas Unity's Random.value can return both 0 and 1.
        /// </summary>
        public static float value => (float)_random.NextDouble();
    }

    public static class Time
    {
        /// <summary>
        /// Game time is exactly frames times 0.02 s, and deltaTime is always 0.02. In Unity, time
        /// follows real frame lengths, and deltaTime varies from frame to frame.
        /// </summary>
        public static float time => (float)(Engine.Frame * Engine.FrameTime);
        public static float deltaTime => Engine.FrameTime;
        public static float fixedDeltaTime => Engine.FrameTime;
    }

    public static class AudioSettings
    {
        /// <summary>
        /// The audio clock is the same frame counter, so it always equals Time.time. In Unity it
        /// runs on the audio system's own clock.
        /// </summary>
        public static double dspTime => Engine.Frame * (double)Engine.FrameTime;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) =>
            Console.WriteLine($"Exception: {(exception as TargetInvocationException)?.InnerException ?? exception}");
    }

    public class Awaitable
    {
        /// <summary>Completes once that much game time has passed.</summary>
        public static Task WaitForSecondsAsync(float seconds) => Engine.Delay(seconds);
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>A null or destroyed object counts as false.</summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Copy(original, parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return copy;
        }

        /// <summary>Copies the object, its components (field by field) and its children.</summary>
        private static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                // MemberwiseClone makes a shallow copy: lists, events and other reference fields
                // are shared with the original, and fields pointing at the original's own children
                // still point there. Unity's Instantiate gives the copy its own and remaps them.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                clone.awake = clone.started = false;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children.ToList())
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>The first active component of that type in an activated scene.</summary>
        public static T FindFirstObjectByType<T>() where T : Component =>
            Engine.Objects.Where(o => o.scene.isLoaded && o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable is sent to the new instance, as Unity would send them.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public Scene scene { get; internal set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Belongs to the scene being built, or else to the first scene.</summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            scene = Engine.Building ?? Engine.Scenes.FirstOrDefault();
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        /// <summary>
        /// No OnEnable or OnDisable is sent here or anywhere in this stub. Unity sends them on
        /// SetActive and on changes to enabled.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Also does the loader's part: required components come first, and every null UnityEvent
        /// field that Unity serializes gets an instance.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(required.m_Type0.IsInstanceOfType))
                    AddComponent(required.m_Type0);

            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            foreach (var field in Engine.Fields(type))
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null
                    && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            !includeInactive && !activeInHierarchy
                ? Array.Empty<T>()
                : components.OfType<T>()
                    .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
                    .ToArray();
    }

    public class Component : Object
    {
        internal bool awake, started;
        internal int order;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>The engine's own work for a built-in component, once a frame.</summary>
        internal virtual void Tick() { }
    }

    public class Behaviour : Component
    {
        public virtual bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<IEnumerator> coroutines = new();

        /// <summary>Runs to the first yield now; each `yield return null` waits a frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add(routine);
        }
    }

    /// <summary>
    /// Position and rotation compose with the parent's; the parent's scale is not applied to
    /// its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                if (value) gameObject.scene = value.gameObject.scene;
            }
        }

        public Vector3 position
        {
            // Only the parent's position is added; its rotation and scale do not move the child.
            // Unity turns and scales the local position by them.
            get => _parent ? _parent.position + localPosition : localPosition;
            set => localPosition = _parent ? value - _parent.position : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new();
        private readonly Dictionary<string, object> _parameters = new();

        /// <summary>Stand-in only: the parameters as last set.</summary>
        public IReadOnlyDictionary<string, object> parameters => _parameters;

        public static int StringToHash(string name)
        {
            // string.GetHashCode is randomized per process in .NET, so ids change between runs,
            // unlike Unity's fixed hashes. SetBool(int) works only with ids made through this
            // method.
            Names[name.GetHashCode()] = name;
            return name.GetHashCode();
        }

        public void SetFloat(string name, float value) => _parameters[name] = value;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetBool(int id, bool value) => SetBool(Names[id], value);
        public void SetTrigger(string name) => _parameters[name] = true;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) ? (float)v : 0;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && (bool)v;

        /// <summary>Turning it off returns it to its default state.</summary>
        public override bool enabled
        {
            get => base.enabled;
            set
            {
                if (!value) _parameters.Clear();
                base.enabled = value;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1;
        private double? _scheduled;
        public float pitch = 1;
        public float time;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        /// <summary>A new clip stops the source and rewinds it.</summary>
        public AudioClip clip
        {
            get => _clip;
            set
            {
                _clip = value;
                Stop();
            }
        }

        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        /// <summary>Plays from `time`.</summary>
        public void Play()
        {
            _scheduled = null;
            isPlaying = _clip;
        }

        public void PlayScheduled(double dspTime) => _scheduled = dspTime;

        public void Stop()
        {
            isPlaying = false;
            _scheduled = null;
            time = 0;
        }

        private void Awake()
        {
            if (playOnAwake) Play();
        }

        internal override void Tick()
        {
            if (_scheduled <= AudioSettings.dspTime)
            {
                time = (float)(AudioSettings.dspTime - _scheduled.Value) * pitch;
                Play();
            }
            else if (isPlaying)
                time += Time.deltaTime * pitch;

            if (isPlaying && time >= _clip.length)
            {
                if (loop) time %= _clip.length;
                else Stop();
            }
        }
    }

    /// <summary>
    /// Stand-in only: the engine's loop. It builds the scenes that the start program registers,
    /// calls the scripts' messages and runs frames of FrameTime seconds.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        private static readonly List<GameObject> AllObjects = new();
        private static readonly List<Scene> LoadedScenes = new();
        private static readonly Dictionary<string, Action> Builders = new();
        private static readonly List<(double due, TaskCompletionSource done)> Timers = new();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
        private static readonly FrameContext Context = new();

        public static long Frame { get; private set; }
        internal static Scene Building { get; private set; }
        public static IReadOnlyList<Scene> Scenes => LoadedScenes;
        public static IEnumerable<GameObject> Objects => AllObjects.ToList();

        /// <summary>Destroys everything and rewinds time, for a new start.</summary>
        public static void Reset()
        {
            foreach (var o in AllObjects) Destroy(o);
            AllObjects.Clear();
            LoadedScenes.Clear();
            Builders.Clear();
            Timers.Clear();
            Context.Clear();
            Frame = 0;
            Application.isPlaying = false;
        }

        public static void RegisterScene(string name, Action build) => Builders[name] = build;

        /// <summary>Builds the first scene and activates it at once.</summary>
        public static void Boot(string firstScene) => Do(() =>
        {
            Application.isPlaying = true;
            Activate(Load(firstScene));
        });

        /// <summary>
        /// Runs an action with the engine's SynchronizationContext current; an exception is logged.
        /// </summary>
        public static void Do(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            try { Safe(action); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Step();
        }

        /// <summary>One frame.</summary>
        public static void Step() => Do(() =>
        {
            foreach (var scene in LoadedScenes.Where(s => !s.active && s.op.allowSceneActivation).ToList())
                Activate(scene);
            Frame++;
            var live = AllObjects.SelectMany(o => o.components).Where(Live).OrderBy(c => c.order).ToList();
            foreach (var c in live.Where(c => !c.started && Live(c)))
            {
                c.started = true;
                Call(c, "Start");
            }
            foreach (var c in live.Where(Live)) c.Tick();
            // FixedUpdate runs exactly once a frame here. Unity runs it as many times as fixed
            // steps fit in the frame.
            Each(live, "FixedUpdate");
            Each(live, "Update");
            foreach (var m in live.OfType<MonoBehaviour>().Where(Live))
                foreach (var routine in m.coroutines.ToList())
                {
                    bool more = false;
                    Safe(() => more = routine.MoveNext());
                    if (!more) m.coroutines.Remove(routine);
                }
            foreach (var timer in Timers.Where(t => t.due <= AudioSettings.dspTime + 1e-6).ToList())
            {
                Timers.Remove(timer);
                timer.done.SetResult();
            }
            Context.Drain();
            Each(live, "LateUpdate");
        });

        internal static Task Delay(float seconds)
        {
            var done = new TaskCompletionSource();
            Timers.Add((AudioSettings.dspTime + seconds, done));
            return done.Task;
        }

        internal static void Add(GameObject o) => AllObjects.Add(o);

        internal static Scene Load(string name)
        {
            var scene = new Scene { name = name, op = new AsyncOperation { allowSceneActivation = true } };
            LoadedScenes.Add(scene);
            Building = scene;
            try { Builders[name](); }
            finally { Building = null; }
            scene.op.progress = 0.9f;
            return scene;
        }

        internal static AsyncOperation Unload(string name)
        {
            var scene = LoadedScenes.FirstOrDefault(s => s.name == name);
            if (scene == null) return null;
            foreach (var o in AllObjects.Where(o => o.scene == scene)) Destroy(o);
            AllObjects.RemoveAll(o => o.scene == scene);
            LoadedScenes.Remove(scene);
            return new AsyncOperation { progress = 1 };
        }

        /// <summary>Awake for what has not yet had it, in execution order.</summary>
        internal static void Wake(GameObject o)
        {
            foreach (var c in o.GetComponentsInChildren<Component>().Where(c => !c.awake && Live(c)).OrderBy(c => c.order).ToList())
            {
                c.awake = true;
                Call(c, "Awake");
            }
        }

        /// <summary>Every instance field, private ones of base classes included.</summary>
        public static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        private static void Activate(Scene scene)
        {
            scene.active = true;
            scene.op.progress = 1;
            foreach (var root in scene.GetRootGameObjects()) Wake(root);
        }

        /// <summary>OnDestroy for each component that had its Awake.</summary>
        private static void Destroy(GameObject o)
        {
            foreach (var c in o.components.Where(c => c.awake)) Call(c, "OnDestroy");
            o.destroyed = true;
            foreach (var c in o.components) c.destroyed = true;
        }

        private static bool Live(Component c) => c && c.gameObject.scene.active && c.gameObject.activeInHierarchy
                                                 && (c is not Behaviour b || b.enabled);

        private static void Each(List<Component> live, string message)
        {
            foreach (var c in live.Where(Live)) Call(c, message);
        }

        private static void Call(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!Messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Messages[key] = method;
            }
            if (method != null) Safe(() => method.Invoke(c, null));
        }

        /// <summary>As Unity does, an exception in a script is logged and the frame goes on.</summary>
        private static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> _queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            /// <summary>Runs what was posted before this call; what those post waits a frame.</summary>
            public void Drain()
            {
                int count;
                lock (_queue) count = _queue.Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue) item = _queue.Dequeue();
                    Safe(() => item.d(item.state));
                }
            }

            public void Clear()
            {
                lock (_queue) _queue.Clear();
            }
        }
    }

    /// <summary>Scene-view drawing; this stand-in keeps what was drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>Stand-in only: each shape drawn, with its colour, centre and size.</summary>
        public static readonly List<(string shape, Color color, Vector3 center, Vector3 size)> Drawn = new();

        public static void DrawSphere(Vector3 center, float radius) => Drawn.Add(("sphere", color, center, Vector3.one * radius));
        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(("cube", color, center, size));
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<Action> _calls = new();
        public void AddListener(Action call) => _calls.Add(call);
        public void Invoke() => _calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<Action<T0>> _calls = new();
        public void AddListener(Action<T0> call) => _calls.Add(call);
        public void Invoke(T0 arg0) => _calls.ToList().ForEach(c => c(arg0));
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<Action<T0, T1>> _calls = new();
        public void AddListener(Action<T0, T1> call) => _calls.Add(call);
        public void Invoke(T0 arg0, T1 arg1) => _calls.ToList().ForEach(c => c(arg0, arg1));
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        public string name { get; internal set; }
        internal bool active;
        internal AsyncOperation op;
        public bool isLoaded => active;

        public GameObject[] GetRootGameObjects() =>
            Engine.Objects.Where(o => o.scene == this && !o.transform.parent).ToArray();
    }

    /// <summary>Only additive loads, as the game makes them.</summary>
    public static class SceneManager
    {
        /// <summary>Builds a fresh copy that waits at progress 0.9 until allowSceneActivation is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.Load(sceneName).op;

        /// <summary>
        /// Unloading finishes within the call, OnDestroy included, and returns a finished
        /// operation. Unity completes it over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.Unload(sceneName);
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite;
    }

    /// <summary>Cells of one unit, cell (0, 0) at the object's position.</summary>
    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> _tiles = new();

        /// <summary>Stand-in only: the cells that hold a tile.</summary>
        public IEnumerable<Vector3Int> cells => _tiles.Keys;

        public void SetTile(Vector3Int position, TileBase tile) => _tiles[position] = tile;
        public TileBase GetTile(Vector3Int position) => _tiles.GetValueOrDefault(position);
        public void ClearAllTiles() => _tiles.Clear();
        public Vector3 CellToWorld(Vector3Int cellPosition) => transform.position + new Vector3(cellPosition.x, cellPosition.y, cellPosition.z);
    }
}
