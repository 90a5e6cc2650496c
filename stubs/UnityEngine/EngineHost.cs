// Stand-in for the Unity engine's player loop: the host calls that build a scene, run frames, give input and reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Host calls, stand-in only: what Unity's player does around the game's scripts.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<string> userLayers = new List<string>();
        private static List<Action> later = new List<Action>();
        private static readonly List<string> printed = new List<string>();
        internal static int building;
        internal static int frameCount;
        internal static double time;
        private static Input.State pendingInput = new Input.State();

        internal class Timer { public MonoBehaviour owner; public string method; public double due; public float rate; }

        /// <summary>Every line the game logged and the platform stand-ins printed, oldest first.</summary>
        public static IReadOnlyList<string> Printed => printed;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static void Print(string line)
        {
            printed.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Runs an answer of a platform stand-in on the next frame.</summary>
        internal static void Later(Action answer) => later.Add(answer);

        /// <summary>Names a user layer, from 8 on, as a project's Tags and Layers settings do.</summary>
        public static void AddLayer(string name) => userLayers.Add(name);

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Builds a scene: Awake waits until the build ends, then runs for every active object in creation order.</summary>
        public static void BuildScene(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            foreach (var mb in behaviours.ToArray())
                if (mb.gameObject.InScene && mb.gameObject.activeInHierarchy) mb.DoAwake();
        }

        /// <summary>Keeps the object and its children out of the scene until instantiated.</summary>
        public static void MarkPrefab(GameObject prefab) => prefab.isPrefab = true;

        /// <summary>A tap (mouse button 0 down) at a screen point on the next frame.</summary>
        public static void Tap(Vector2 screenPosition)
        {
            pendingInput.mouseDown = true;
            pendingInput.mouseMove = screenPosition;
        }

        /// <summary>Moves the pointer now, as the event system sees it before a pointer event.</summary>
        public static void MoveMouse(Vector2 screenPosition) => Input.mouse = screenPosition;

        public static void Key(KeyCode key) => pendingInput.keysUp.Add(key);

        public static void Touch(Vector2 screenPosition, TouchPhase phase) =>
            pendingInput.touches.Add(new Touch { position = screenPosition, phase = phase });

        /// <summary>OnApplicationPause(paused) to every behaviour, as when the app leaves or comes back to the screen.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (var go in objects.Where(g => g.InScene).ToArray()) go.SendMessage("OnApplicationPause", paused);
        }

        /// <summary>One frame: time, answers, Start, contacts, Update, tweens, timers, coroutines, LateUpdate, destroys.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            time += Time.deltaTime;
            Input.current = pendingInput;
            if (pendingInput.mouseMove.HasValue) Input.mouse = pendingInput.mouseMove.Value;
            pendingInput = new Input.State();

            var answers = later;
            later = new List<Action>();
            foreach (var answer in answers) answer();

            foreach (var mb in Live())
                if (!mb.started && mb.enabled) { mb.started = true; Invoke(mb, "Start"); }
            Physics2D.Step();
            foreach (var mb in Live()) if (mb.started && mb.enabled) Invoke(mb, "Update");
            DG.Tweening.DOTween.Step();
            RunTimers();
            foreach (var c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (c.owner.IsDestroyed || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.Ready && !c.Advance()) coroutines.Remove(c);
            }
            foreach (var mb in Live()) if (mb.started && mb.enabled) Invoke(mb, "LateUpdate");
            RunDestroys();
            Input.current = new Input.State();
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            behaviours.ToArray().Where(mb => mb.awoken && !mb.IsDestroyed && mb.gameObject.InScene && mb.gameObject.activeInHierarchy);

        private static void RunTimers()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.owner.IsDestroyed) { timers.Remove(t); continue; }
                if (time < t.due - 1e-5 || !t.owner.gameObject.activeInHierarchy) continue;
                t.due += t.rate;
                Invoke(t.owner, t.method);
            }
        }

        private static void RunDestroys()
        {
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                var (obj, due) = pendingDestroys[i];
                if (time < due - 1e-5) continue;
                pendingDestroys.RemoveAt(i--);
                if (obj.IsDestroyed) continue;
                // Reference checks only from here: a destroyed object already compares equal to null.
                var go = obj as GameObject;
                var dying = go is null ? new[] { obj as MonoBehaviour } : go.GetComponentsInChildren<MonoBehaviour>(true);
                if (go is null) obj.destroyedSelf = true; else go.MarkDestroyed();
                foreach (var mb in dying.Where(m => m is not null && m.awoken)) Invoke(mb, "OnDestroy");
                if (go is not null)
                {
                    go.transform.Reparent(null, false);
                    objects.RemoveAll(o => o.IsDestroyed);
                    behaviours.RemoveAll(b => b.IsDestroyed);
                }
            }
        }

        /// <summary>Forgets every object, timer, tween, answer and printed line, and puts time and input back.</summary>
        public static void Reset()
        {
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroys.Clear();
            userLayers.Clear(); later.Clear(); printed.Clear();
            building = 0; frameCount = 0; time = 0; Input.mouse = Vector3.zero;
            Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; Time.deltaTime = 0; Time.unscaledDeltaTime = 0;
            Input.current = new Input.State(); pendingInput = new Input.State();
            QuitRequested = false;
            Shader.globals.Clear();
            AudioListener.volume = 1;
            Physics2D.contacts.Clear();
            Social.Active = null;
            SetScreen(1080, 1920);
            DG.Tweening.DOTween.Clear();
            MoPubManager.Clear();
            GooglePlayGames.PlayGamesPlatform.Clear();
            iOSReviewRequest.Clear();
        }

        private static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] MethodsNamed(Type type, string name)
        {
            if (!methodCache.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                methodCache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls a parameterless method by name, of any access, if the behaviour has one.</summary>
        internal static void Invoke(MonoBehaviour mb, string name)
        {
            var m = MethodsNamed(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null) Call(mb, m);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            try { m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)EngineHost.time;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        internal class State
        {
            public bool mouseDown;
            public Vector3? mouseMove;
            public readonly List<KeyCode> keysUp = new List<KeyCode>();
            public readonly List<Touch> touches = new List<Touch>();
        }
        internal static State current = new State();
        internal static Vector3 mouse;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetMouseButtonDown(int button) => button == 0 && current.mouseDown;
        public static Vector3 mousePosition => mouse;
        public static bool GetKeyUp(KeyCode key) => current.keysUp.Contains(key);
        public static int touchCount => current.touches.Count;
        public static Touch GetTouch(int index) => current.touches[index];
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static class Application
    {
        /// <summary>Kept, not obeyed: the host sets the frame length.</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => EngineHost.Print("[OpenURL] " + url);
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
            EngineHost.Print("[Quit]");
        }
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => EngineHost.Print("[Warning] " + message);
        public static void LogError(object message) => EngineHost.Print("[Error] " + message);
    }

    public static class Handheld
    {
        public static void StartActivityIndicator() => EngineHost.Print("[Handheld] StartActivityIndicator");
        public static void StopActivityIndicator() => EngineHost.Print("[Handheld] StopActivityIndicator");
    }

    /// <summary>Stand-in for the Java bridge: the only class is UnityPlayer, whose currentActivity is the game's Android activity.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public T GetStatic<T>(string fieldName) where T : class =>
            className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidJavaObject() as T : null;
    }

    /// <summary>The game's Android activity: each call is printed as "[Android] Name(args)".</summary>
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Holds no native reference here, so there is nothing to release.</summary>
        public void Dispose() { }

        public void Call(string methodName, params object[] args) =>
            EngineHost.Print($"[Android] {methodName}({string.Join(", ", args)})");
    }

    public static class Social
    {
        /// <summary>Set by the sign-in service when it activates.</summary>
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        public static SocialPlatforms.ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(System.Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, System.Action<bool> callback);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only here so that UIManager's using compiles; the game makes no request.</summary>
    public class UnityWebRequest { }
}
