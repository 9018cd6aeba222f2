// Stand-in for the Unity engine: the frame loop, script messages, coroutines, cloning, scenes and the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host does: steps frames, sends messages, clones and destroys objects.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        public static int frameCount { get; private set; }
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Live() => objects.ToArray().Where(g => g.activeInHierarchy);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

        private static IEnumerable<MonoBehaviour> Scripts(bool started) =>
            Live().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
                  .Where(b => b.enabled && b.started == started && !b.destroyed);

        /// <summary>Every active object, for a host that shows the screen.</summary>
        public static GameObject[] ActiveObjects() => Live().ToArray();

        /// <summary>Takes the object out of the scene: it is an asset that Instantiate copies.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        /// <summary>Destroys every scene object, kept ones too, and starts the clock again. Assets stay.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray().Where(g => g.transform.parent is null && !g.asset)) DestroyNow(g);
            pendingDestroy.Clear();
            coroutines.Clear();
            Time.time = 0;
            Application.hasQuit = false;
            Input.Reset();
        }

        /// <summary>One frame: Starts, physics, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (MonoBehaviour b in Scripts(false))
            {
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            Physics.Step();
            foreach (MonoBehaviour b in Scripts(true)) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner) c.done = true;
                else if (!c.done && frameCount >= c.wakeFrame && Time.time >= c.wakeTime - 1e-4f) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in Scripts(true)) Send(b, "LateUpdate");
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Plays whole frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)MathF.Round(seconds / Time.deltaTime); i > 0 && !Application.hasQuit; i--) Frame();
        }

        /// <summary>Calls a message method found by name, private ones and base classes' too.</summary>
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                messages[(type, message)] = m;
            }
            try
            {
                return m?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Advance(Coroutine c)
        {
            try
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
                    c.wakeFrame = frameCount + 1;
                    c.wakeTime = Time.time + (top.Current is WaitForSeconds w ? w.seconds : 0);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.done = true;
        }

        /// <summary>Awake on each script of the object and below that has not had it, if active.</summary>
        internal static void Awaken(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (Transform child in g.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c)
            {
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            foreach (GameObject g in Tree(go).ToArray())
            {
                foreach (Component part in g.components.ToArray()) DestroyNow(part);
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.parent?.children.Remove(go.transform);
        }

        /// <summary>
        /// Copies the object and everything below it. Public and [SerializeField] fields are copied, and
        /// those pointing inside the copied tree point at the copy. Awake runs at once; Start does not.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays, (Vector3, Quaternion)? place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            if (parent) copy.transform.SetParent(parent, worldPositionStays);
            if (place is (Vector3 p, Quaternion r))
            {
                copy.transform.position = p;
                copy.transform.rotation = r;
            }
            Awaken(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag, layer = source.layer, activeSelf = source.activeSelf,
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Object[] array)
                    {
                        var items = (Object[])array.Clone();
                        for (int i = 0; i < items.Length; i++)
                            if (items[i] is not null && map.TryGetValue(items[i], out Object m)) items[i] = m;
                        value = items;
                    }
                    f.SetValue(to, value);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime = 1f / 30;
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>The lines DrawLine and DrawRay were asked to draw; nothing is drawn.</summary>
        public static int linesDrawn;

        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception e) => Console.WriteLine($"{e.GetType().Name}: {e.Message}\n{e.StackTrace?.Split('\n')[0]}");

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) => linesDrawn++;

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) => linesDrawn++;
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal int wakeFrame;
        internal float wakeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Application
    {
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>The name of the scene loaded last.</summary>
        public static string loadedScene { get; private set; }

        /// <summary>The host says how each scene is built.</summary>
        public static void Register(string name, Action builder) => builders[name] = builder;

        /// <summary>Destroys every scene object not kept by DontDestroyOnLoad, builds the scene, then runs Awake.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject g in Engine.objects.ToArray().Where(g => g.transform.parent is null && !g.keep && !g.asset)) Engine.DestroyNow(g);
            loadedScene = sceneName;
            Engine.loading = true;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                Engine.loading = false;
            }
            foreach (GameObject g in Engine.objects.ToArray().Where(g => g.transform.parent is null)) Engine.Awaken(g);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent<T0, T1>
    {
        private readonly List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in listeners.ToArray()) call(arg0, arg1);
        }
    }
}
