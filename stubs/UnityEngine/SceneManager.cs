// Stand-in for UnityEngine.SceneManagement: scenes are not built here, so a load ends the frame by
// destroying the objects of the old scene (but those kept with DontDestroyOnLoad), names the new
// scene active and raises sceneLoaded, where the host builds the new scene's objects.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string Scene;
        internal bool Loaded;
        internal bool Ready;

        internal AsyncOperation(string scene) => Scene = scene;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone => Loaded;
        public float progress => Loaded ? 1f : Ready ? 0.9f : 0f;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        private static AsyncOperation _pending;
        private static Scene _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) =>
            _pending = new AsyncOperation(sceneName) { Ready = true };

        public static AsyncOperation LoadSceneAsync(string sceneName) => _pending = new AsyncOperation(sceneName);

        /// <summary>Stand-in-only: names the scene the host has built, as when the player starts in it.</summary>
        public static void SetStartScene(string sceneName) => _active = new Scene { name = sceneName };

        internal static void Tick()
        {
            var operation = _pending;
            if (operation == null) return;
            if (!operation.Ready)
            {
                operation.Ready = true;
                return;
            }
            if (!operation.allowSceneActivation) return;
            _pending = null;
            foreach (var root in StandIn.Objects.Where(o => o.transform.parent == null && !o.KeepOnLoad).ToArray())
                root.DestroyNow();
            _active = new Scene { name = operation.Scene };
            operation.Loaded = true;
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _pending = null;
            _active = default;
            sceneLoaded = null;
        }
    }
}
