// Stand-in for the game engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI and
// UnityEngine.SocialPlatforms): objects, components, prefabs, the frame loop, coroutines and scenes,
// run in one process with no renderer, physics or web. Only what the game's scripts, example/ and
// the tests call. Engine is the host's side: it registers scenes, runs frames and resets the state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>What is alive: false once destroyed.</summary>
        public static implicit operator bool(Object exists) => exists != null && !exists.destroyed;

        /// <summary>Callers destroy only what they made at run time: textures and sprites.</summary>
        public static void Destroy(Object obj)
        {
            // Only this one object's flag is set, and at once. A GameObject passed here keeps its
            // components and children live and stays in Engine.objects, unlike Unity, which
            // destroys the whole object with its components at the end of the frame.
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Engine.Clone(original);
            Transform t = copy is GameObject go ? go.transform : ((Component)(object)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object here gets a RectTransform, unlike Unity, where a plain object gets a
            // Transform.
            transform = new RectTransform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            if (activeInHierarchy)
                Engine.Awake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Activation runs Awake on components not yet awoken, but calls no OnEnable or
            // OnDisable, which Unity would call.
            if (activeInHierarchy)
                foreach (Component c in GetComponentsInChildren<Component>())
                    if (c.gameObject.activeInHierarchy)
                        Engine.Awake(c);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included here, unlike Unity's overload without
            // includeInactive, which skips them.
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            T c = GetComponent<T>();
            return c != null || transform.parent == null ? c : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            // Each component's parameterless method of that name is called. With no receiver
            // nothing happens, unlike Unity, which by default logs an error.
            foreach (Component c in components.ToList())
                Engine.Call(c, methodName);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, frame = Engine.frame };
            c.stack.Push(routine);
            if (Engine.Step(c))
                Engine.coroutines.Add(c);
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This is treated like any other yield: the coroutine resumes in the next frame's coroutine
    /// pass, unlike Unity, which resumes it at the end of the same frame.
    /// </summary>
    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * parent.Scaled(localPosition, false); }
            set { localPosition = parent == null ? value : parent.Scaled(Quaternion.Inverse(parent.rotation) * (value - parent.position), true); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        Vector3 Scaled(Vector3 v, bool inverse)
        {
            for (Transform t = this; t != null; t = t.parent)
                v = inverse ? new Vector3(v.x / t.localScale.x, v.y / t.localScale.y, v.z / t.localScale.z)
                    : new Vector3(v.x * t.localScale.x, v.y * t.localScale.y, v.z * t.localScale.z);
            return v;
        }

        /// <summary>Keeps the local pose: every caller passes worldPositionStays false.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Transform Find(string n)
        {
            // Only direct children are searched, by exact name, whereas Unity also accepts a path
            // of names joined by slashes.
            return children.FirstOrDefault(c => c.gameObject.name == n);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float n = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float h = angle * (float)Math.PI / 360f, s = (float)Math.Sin(h) / n;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        /// <summary>Rotates about z, then x, then y, as the engine does.</summary>
        public static Quaternion Euler(Vector3 e)
        {
            return AngleAxis(e.y, new Vector3(0, 1, 0)) * AngleAxis(e.x, new Vector3(1, 0, 0)) * AngleAxis(e.z, new Vector3(0, 0, 1));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa = 1 - t, wb = t;
            if (dot < 0.9995f)
            {
                float theta = (float)Math.Acos(dot), sin = (float)Math.Sin(theta);
                wa = (float)Math.Sin(wa * theta) / sin;
                wb = (float)Math.Sin(t * theta) / sin;
            }
            Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float t) => t < 0 ? 0 : t > 1 ? 1 : t;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)(random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime is fixed at one sixtieth, and time grows only at the end of Frame. Every read
        /// within a frame therefore sees the same value, starting at 0, so one second of game time
        /// is roughly sixty frames. Unity takes both from the real clock.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60f;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material
    {
        public Texture mainTexture;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material instance;
        public Material material => instance ?? (instance = new Material());
    }

    public class MeshRenderer : Renderer { }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>There are no colliders here, so nothing is ever hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }
    }

    /// <summary>No web here: the download is done at once; each read of texture makes a new blank one.</summary>
    public class WWW : IDisposable
    {
        public Texture2D texture => new Texture2D(1, 1);
        public WWW(string url) { }
        public void Dispose() { }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>The host's side of the engine: scenes, the frame loop and a clean start.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static (int index, AsyncOperation op, Action loaded)? pending;
        internal static int activeScene = -1;

        public static void AddScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = (name, build);
        }

        /// <summary>Empties the engine: no objects, scenes, coroutines or time.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            scenes.Clear();
            pending = null;
            activeScene = -1;
            frame = 0;
            Time.time = 0;
            UnityEngine.Networking.NetworkServer.Reset();
        }

        internal static AsyncOperation LoadScene(int index, Action loaded = null)
        {
            AsyncOperation op = new AsyncOperation();
            pending = (index, op, loaded);
            return op;
        }

        internal static int IndexOf(string name) => scenes.First(s => s.Value.name == name).Key;

        /// <summary>
        /// One frame: a scene load asked for, changed SyncVars delivered, Start, Update, coroutines; then
        /// time moves on.
        /// </summary>
        public static void Frame()
        {
            frame++;
            if (pending != null)
            {
                var (index, op, loaded) = pending.Value;
                pending = null;
                // These roots are destroyed without OnDestroy being called, which Unity would
                // call.
                foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.kept).ToList())
                    Destroy(o);
                activeScene = index;
                scenes[index].build();
                op.isDone = true;
                loaded?.Invoke();
            }
            UnityEngine.Networking.NetworkServer.Replicate();
            List<MonoBehaviour> live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live.Where(b => b.enabled && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.started))
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed)
                    coroutines.Remove(c);
                else if (c.frame < frame && Time.time >= c.resumeAt && !Step(c))
                    coroutines.Remove(c);
            }
            Time.time += Time.deltaTime;
        }

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        internal static bool Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext())
                {
                    c.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.resumeAt = top.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
                return true;
            }
            return false;
        }

        internal static void Call(Component c, string method)
        {
            if (!methods.TryGetValue((c.GetType(), method), out MethodInfo m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(c.GetType(), method)] = m;
            }
            // The method's return value is dropped, and only parameterless methods are found. An
            // IEnumerator Start therefore builds its enumerator and runs none of its body, unlike
            // Unity, which runs it as a coroutine.
            m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void Destroy(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToList())
                Destroy(t.gameObject);
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
        }

        /// <summary>
        /// An active copy of the whole hierarchy: each component anew, with its public and serialized
        /// fields copied and references inside the hierarchy pointed into the copy; then Awake.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject root = original as GameObject ?? ((Component)(object)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(root, null, map);
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component).ToList())
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), f.FieldType, map));
            // The copy is always made active, even from an inactive prefab, unlike Unity's
            // Instantiate, which keeps the original's active state.
            copy.SetActive(true);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            // Copies keep the original's name, without the "(Clone)" that Unity appends.
            GameObject copy = new GameObject(source.name);
            copy.SetActive(false);
            copy.transform.SetParent(parent, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            if (parent != null)
                copy.SetActive(source.activeSelf);
            return copy;
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null)
                return type == typeof(string) ? "" : null;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                return copy;
            }
            // Arrays and other reference values outside the copied hierarchy are shared with the
            // original here, whereas Unity copies serialized arrays.
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        public static Scene GetActiveScene()
        {
            // This is -1 until Frame has processed the first scene load, while Unity always has an
            // active scene.
            return new Scene { buildIndex = Engine.activeScene };
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public Color color;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}
