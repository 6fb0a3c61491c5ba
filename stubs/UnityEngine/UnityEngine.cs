// Stand-in for the Unity engine, so that Trailer Valley's scripts build and run here. It is not Unity:
// it holds only what the scripts call, plus a small host side (Host) that runs frames and presses keys.
// Nothing is drawn, there is no physics, and a Quaternion only keeps Euler angles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        static bool Gone(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Gone(a) && Gone(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        // Copies a GameObject with its children and components; a public field that points into the
        // original points at the copy's part. Awake and OnEnable then run on the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Unlike Unity's Instantiate, this one takes only a GameObject: any other original
            // becomes null and throws in Copy. It also keeps the original's name without the
            // (Clone) suffix, and remaps only public fields.
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original as GameObject, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Behaviour))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object part) ? part : value);
                }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is GameObject))
                ((GameObject)pair.Value).SetActive(((GameObject)pair.Key).activeSelf);
            return copy as T;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name);
            copy.SetActive(false);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
                map[component] = copy.AddComponent(component.GetType());
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.parent = copy.transform;
            return copy;
        }

        /// <summary>
        /// Destruction happens immediately here, while Unity waits until the end of the frame, so
        /// the object compares equal to null right after this call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component)
                component.gameObject.components.Remove(component);
            if (obj is GameObject gameObject)
            {
                GameObject.all.Remove(gameObject);
                foreach (Component part in gameObject.components)
                    part.destroyed = true;
                foreach (Transform child in gameObject.transform.children)
                    Destroy(child.gameObject);
            }
        }

        // There is one scene here, so nothing is unloaded.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            if (activeSelf && component is MonoBehaviour behaviour)
                behaviour.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Unlike Unity, switching an object off calls no OnDisable, and a child is not deactivated
        /// with its parent, since Host.Frame checks only activeSelf.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeSelf;
            activeSelf = value;
            if (value && !wasActive)
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                    behaviour.Enable();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        bool awake;
        internal bool started;

        // Awake runs once, when the object is first active; OnEnable on each activation.
        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Call(string message) =>
            GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.GetValueOrDefault(property);
    }

    // World position; a child keeps its offset from its parent, whose rotation is ignored.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 offset;

        public Quaternion rotation { get; set; }

        public Vector3 position
        {
            get => parentTransform == null ? offset : parentTransform.position + offset;
            set => offset = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = new Quaternion(new Vector3(Mathf.Wrap(value.x), Mathf.Wrap(value.y), Mathf.Wrap(value.z)));
        }
    }

    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion identity => default;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color Lerp(Color from, Color to, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public static class Mathf
    {
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Wrap(b - a);
            if (delta > 180)
                delta -= 360;
            return a + delta * Clamp(t, 0, 1);
        }
        // Degrees in 0..360.
        internal static float Wrap(float degrees) => (degrees % 360 + 360) % 360;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int Abs(int value) => Math.Abs(value);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        // A development build; the host runs a release player unless it sets this.
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// This is set only by Host.Frame, from a stopwatch, so it is unscaled real time at the
        /// frame's start; Unity's Time.time is scaled by the time scale.
        /// </summary>
        public static float time { get; internal set; }
    }

    public enum KeyCode { M }

    public static class Input
    {
        internal static KeyCode[] down = new KeyCode[0];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    // Kept in memory for the run only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) => ints[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => ints.GetValueOrDefault(key, defaultValue);
        public static void Save() { }
        public static void DeleteAll() => ints.Clear();
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static float fogStartDistance;
        public static float fogEndDistance;
    }

    // The host's part, what Unity does around the scripts.
    public static class Host
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        // Forgets every object, as loading another scene would; the new scene's objects then come in.
        public static void Clear() => GameObject.all.Clear();

        // One frame with these keys pressed: Start once per behaviour, then FixedUpdate and Update
        // on each behaviour of an active object.
        public static void Frame(params KeyCode[] keys)
        {
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // on a fixed timestep.
            Time.time = (float)clock.Elapsed.TotalSeconds;
            Input.down = keys;
            List<MonoBehaviour> live = GameObject.all.Where(g => g.activeSelf)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => !b.destroyed))
                behaviour.Call("FixedUpdate");
            foreach (MonoBehaviour behaviour in live.Where(b => !b.destroyed))
                behaviour.Call("Update");
            Input.down = new KeyCode[0];
        }
    }
}
