// Stand-in for the Unity engine's player loop and its static services (Time, Physics2D, Input,
// Application, Debug, Screen, coroutines). EngineLoop.Frame runs one frame as the engine does:
// Start, FixedUpdate at fixed steps of scaled time, Update, coroutines, animators and audio,
// LateUpdate, then the deferred Destroy. Methods are found by name, private or public.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// While a scene is being built no Awake or OnEnable runs; EndLoading runs them all, as the
        /// engine does once a scene has loaded.
        /// </summary>
        public static bool Loading;
        public static int frameCount;

        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        public static void Reset()
        {
            components.Clear();
            coroutines.Clear();
            doomed.Clear();
            Loading = false;
            frameCount = 0;
            fixedTime = 0;
            Time.time = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            Physics2D.gravity = new Vector2(0, -9.81f);
            Input.pressed.Clear();
            Application.Reset();
        }

        public static void EndLoading()
        {
            Loading = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Wake(behaviour);
            }
        }

        internal static void Register(Component component, bool wake)
        {
            components.Add(component);
            if (wake && component is MonoBehaviour behaviour)
            {
                Wake(behaviour);
            }
        }

        internal static void Activate(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>())
            {
                Wake(behaviour);
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (Loading || behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled)
            {
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Destroy(Object obj)
        {
            doomed.Add(obj);
        }

        internal static T[] Find<T>() where T : Component => components.OfType<T>().Where(Live).ToArray();

        static bool Live(Component c) =>
            !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        static IEnumerable<T> Each<T>() where T : Component =>
            components.OfType<T>().ToList().Where(Live);

        static void Broadcast(string method)
        {
            foreach (MonoBehaviour behaviour in Each<MonoBehaviour>())
            {
                if (behaviour.started)
                {
                    Call(behaviour, method);
                }
            }
        }

        public static void Frame(float seconds = 1f / 60f)
        {
            frameCount++;
            float delta = seconds * Time.timeScale;
            Time.deltaTime = delta;
            foreach (MonoBehaviour behaviour in Each<MonoBehaviour>())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Fixed steps catch up with scaled time without limit, however long the frame; Unity
            // caps the time one frame can add with Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + delta + 1e-6f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = delta;
            Time.time += delta;
            Broadcast("Update");
            // Waiting coroutines resume newest first, as the engine does, so that of several copies
            // the oldest has the last word.
            foreach (Coroutine coroutine in Enumerable.Reverse(coroutines.ToList()))
            {
                if (coroutine.done || coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.Ready())
                {
                    Advance(coroutine);
                }
            }
            foreach (Animator animator in Each<Animator>())
            {
                animator.Step(delta);
            }
            foreach (AudioSource source in Each<AudioSource>())
            {
                source.Step(seconds);
            }
            Broadcast("LateUpdate");
            Input.pressed.Clear();
            foreach (Object obj in doomed.ToList())
            {
                Remove(obj);
            }
            doomed.Clear();
        }

        /// <summary>
        /// Destroyed objects are taken out without any OnDisable or OnDestroy message, both of
        /// which Unity sends to the scripts it destroys.
        /// </summary>
        static void Remove(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    Remove(child.gameObject);
                }
                foreach (Component component in gameObject.components.ToList())
                {
                    Remove(component);
                }
            }
            else if (obj is Component component)
            {
                components.Remove(component);
                if (!(component is Transform))
                {
                    component.gameObject.components.Remove(component);
                }
            }
            obj.destroyed = true;
        }

        internal static void Call(MonoBehaviour behaviour, string name, object value = null)
        {
            MethodInfo method = Find(behaviour.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, an exception in one script is logged and the frame goes on.
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a yielded IEnumerator runs at once, nested.
        /// </summary>
        static void Advance(Coroutine coroutine)
        {
            while (true)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.done = true;
                        return;
                    }
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    coroutine.stack.Push(inner);
                    continue;
                }
                coroutine.waitFor = top.Current;
                coroutine.resumeFrame = frameCount + 1;
                if (top.Current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;

        internal bool Ready()
        {
            if (EngineLoop.frameCount < resumeFrame)
            {
                return false;
            }
            switch (waitFor)
            {
                case WaitForSeconds _:
                    return Time.time + 1e-6f >= resumeTime;
                case Coroutine other:
                    return other.done;
                case WWW www:
                    return www.isDone;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>
        /// Only keys given to PressKey since the last frame's end count; no keyboard is read, and
        /// Unity has no PressKey.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>
        /// Reports a key pressed during the next frame; the example calls it for the typed keys.
        /// </summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        Android,
        LinuxPlayer
    }

    /// <summary>
    /// The folders sit under UNITY_DATA, or a Data folder beside the running program: dataPath is
    /// its Assets folder and persistentDataPath its persistent folder. Each is made when asked for.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Settable here, whereas Unity's Application.platform is read-only and names the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        static string Root => Environment.GetEnvironmentVariable("UNITY_DATA") ?? Path.Combine(AppContext.BaseDirectory, "Data");
        static string Folder(string path) => Directory.CreateDirectory(path).FullName;

        public static string dataPath => Path.GetDirectoryName(streamingAssetsPath);
        public static string streamingAssetsPath => Folder(Path.Combine(Root, "Assets", "StreamingAssets"));
        public static string persistentDataPath => Folder(Path.Combine(Root, "persistent"));

        public static event Action quitting;

        internal static void Reset()
        {
            quitting = null;
            platform = RuntimePlatform.LinuxPlayer;
        }

        /// <summary>
        /// Only prints the address; Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);

        /// <summary>
        /// Prints and raises quitting but leaves the program running, whereas Unity's built player
        /// shuts down.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes plain text to standard error instead of Unity's console and log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920, whatever the display, while Unity reports the actual screen or
        /// window size; Camera.aspect is computed from these values.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }
}
