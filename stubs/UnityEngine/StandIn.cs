// Stand-in-only: the host's frame loop that Unity's player would run. Step advances one frame by a
// time step: Start, Update, FixedUpdate, coroutines, LateUpdate, the tween hook, end of frame, destroys and scene loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        internal static int NextOrder;
        internal static int Frame;
        /// <summary>Counts Reset calls, so stand-ins that hook the loop know when to hook again.</summary>
        internal static int Resets;

        /// <summary>Runs after Update each frame; the tween stand-in advances here.</summary>
        internal static event Action<float> Ticked;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoardGame");

        /// <summary>The folder Resources.Load and LoadAll read, as the game's Resources folder.</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static Func<bool> NextFrame()
        {
            var frame = Frame;
            return () => Frame > frame;
        }

        /// <summary>Advances one frame by deltaTime seconds of game time.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Frame++;
            Time.Advance(deltaTime);
            foreach (var behaviour in Live().Where(b => !b.Started))
            {
                if (!behaviour.Live) continue;
                behaviour.Started = true;
                behaviour.Message("Start");
            }
            Send("Update");
            // FixedUpdate runs exactly once per frame, after Update and with the frame's
            // deltaTime. Unity runs it before Update, zero or more times per frame, at
            // fixedDeltaTime.
            Send("FixedUpdate");
            ResumeCoroutines(c => !c.AtEndOfFrame);
            Send("LateUpdate");
            Ticked?.Invoke(deltaTime);
            ResumeCoroutines(c => c.AtEndOfFrame);
            Coroutines.RemoveAll(c => c.Done);
            foreach (var obj in DestroyQueue.ToArray()) obj.DestroyNow();
            DestroyQueue.Clear();
            SceneManager.Tick();
            Input.EndFrame();
        }

        /// <summary>Runs frames of deltaTime until the given seconds of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (var t = 0f; t < seconds; t += deltaTime) Step(deltaTime);
        }

        /// <summary>Destroys every object and starts time anew, as a fresh start of the player.</summary>
        public static void Reset(string persistentDataPath = null)
        {
            foreach (var obj in Objects.ToArray()) obj.DestroyNow();
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            DestroyQueue.Clear();
            Ticked = null;
            Resets++;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Input.mousePosition = Vector3.zero;
            Cursor.visible = true;
            SceneManager.Reset();
            if (persistentDataPath != null) PersistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            Screen.Reset();
        }

        internal static void AddTicker(Action<float> ticker) => Ticked += ticker;

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !DestroyQueue.Contains(obj)) DestroyQueue.Add(obj);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in Coroutines)
                if (coroutine.Owner == owner) coroutine.Done = true;
        }

        private static IEnumerable<MonoBehaviour> Live() => Behaviours.Where(b => b.Live).OrderBy(b => b.Order).ToArray();

        private static void Send(string message)
        {
            foreach (var behaviour in Live())
                if (behaviour.Live && behaviour.Started) behaviour.Message(message);
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var coroutine in Coroutines.ToArray())
                if (phase(coroutine) && coroutine.Ready) coroutine.Resume();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Counts stepped game time rather than wall-clock time as in Unity, so it stands still
        /// between Step calls.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => StandIn.Frame;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class Application
    {
        public static string persistentDataPath => StandIn.PersistentDataPath;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;

        /// <summary>
        /// Only logs the address, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);

        public static void Quit()
        {
            // Messages are sent at once and the loop goes on, with only QuitRequested set, while
            // Unity's player shuts down.
            foreach (var behaviour in StandIn.Behaviours.Where(b => b.Live).ToArray()) behaviour.Message("OnApplicationQuit");
            PlayerPrefs.Save();
            StandIn.QuitRequested = true;
        }
    }
}
