// Stand-in for UnityEngine's display side: Camera and its Rect, Screen, Cursor, Gizmos, renderers,
// particles and 2D physics. Nothing is drawn, particles are counted only, a 2D raycast hits the
// collider of the object the mouse points at (Input.Point).
// As the player does, Screen keeps the window's size and mode in PlayerPrefs and starts with them.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static Camera _main;

        public static Camera main
        {
            get
            {
                if (!_main) _main = StandIn.Objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
                return _main ? _main : null;
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        /// <summary>
        /// Always maps as an unrotated orthographic camera filling the whole screen. With size 5
        /// and a height of 1080, one pixel is 10/1080 world units. Unity also applies the
        /// projection, the rotation and the viewport rect.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var scale = 2f * orthographicSize / Screen.height;
            var eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) * scale, eye.y + (position.y - Screen.height / 2f) * scale, position.z + eye.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var scale = 2f * orthographicSize / Screen.height;
            var eye = transform.position;
            return new Vector3((position.x - eye.x) / scale + Screen.width / 2f, (position.y - eye.y) / scale + Screen.height / 2f, position.z - eye.z);
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public sealed class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        /// <summary>
        /// A fixed list of three modes, whereas Unity lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        private const string WidthKey = "Screenmanager Resolution Width";
        private const string HeightKey = "Screenmanager Resolution Height";
        private const string ModeKey = "Screenmanager Fullscreen mode";

        /// <summary>The size and the refresh rate last asked for (60 Hz unless one is given).</summary>
        public static Resolution currentResolution { get; private set; }

        static Screen() => Reset();

        /// <summary>Reads the size and mode the player kept, after PlayerPrefs are loaded.</summary>
        internal static void Reset()
        {
            width = PlayerPrefs.GetInt(WidthKey, 1920);
            height = PlayerPrefs.GetInt(HeightKey, 1080);
            fullScreenMode = (FullScreenMode)PlayerPrefs.GetInt(ModeKey, (int)FullScreenMode.FullScreenWindow);
            currentResolution = new Resolution { width = width, height = height, refreshRate = 60 };
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) =>
            SetResolution(width, height, fullscreenMode, 0);

        /// <summary>
        /// The size changes at once here, while Unity applies a resolution switch when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
            currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            PlayerPrefs.SetInt(ModeKey, (int)fullscreenMode);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public int particleCount { get; private set; }
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }
        public MainModule main => new MainModule(this);

        private float _startSizeMultiplier = 1f;

        public void Play() => isPlaying = true;
        /// <summary>
        /// Emitted particles never expire, so the count drops only on Stop. In Unity each particle
        /// dies after its lifetime.
        /// </summary>
        public void Emit(int count) => particleCount += count;

        /// <summary>
        /// Clears the count at once, while Unity's default Stop only stops emitting and lets live
        /// particles run out.
        /// </summary>
        public void Stop()
        {
            isPlaying = false;
            particleCount = 0;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) => _system = system;

            public float startSizeMultiplier
            {
                get => _system._startSizeMultiplier;
                set => _system._startSizeMultiplier = value;
            }
        }
    }

    public class Collider2D : Behaviour { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Physics2D
    {
        /// <summary>The collider of the pointed object (or of the nearest object above it), if active.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var collider = Input.Pointed ? Input.Pointed.GetComponentInParent<Collider2D>() : null;
            return new RaycastHit2D { collider = collider != null && collider.isActiveAndEnabled ? collider : null };
        }
    }
}
