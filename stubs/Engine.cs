// Stand-in for the Unity engine: time, logging, application, screen, cursor, camera, audio,
// animation, rendering state and the packages (AI, Playables, Rendering, Audio, SceneManagement).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble { get; private set; }
        public static double unscaledTimeAsDouble { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            unscaledTimeAsDouble += seconds;
            timeAsDouble += deltaTime;
        }

        internal static void Reset()
        {
            timeAsDouble = unscaledTimeAsDouble = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => Environment.StackTrace;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;
        public static void Quit() => Host.QuitRequested = true;
        /// <summary>
        /// The stack trace passed to listeners is always empty here, while Unity fills it with the
        /// logging call's trace.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Host.CursorTexture = texture;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; }
        /// <summary>
        /// A fixed list of three sizes, while Unity lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { Res(1280, 720), Res(1600, 900), Res(1920, 1080) };
        public static Resolution currentResolution => Res(width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        static Resolution Res(int w, int h) => new Resolution { width = w, height = h };
        internal static void Reset() { SetResolution(1920, 1080, false); fullScreenMode = FullScreenMode.Windowed; }
        static Screen() => Reset();
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Player", "HeldItem" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here: any name gives a new shader, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;

        /// <summary>A material whose shader has the named properties (their values start at zero).</summary>
        public Material(Shader shader, params string[] propertyNames)
        {
            this.shader = shader;
            foreach (var p in propertyNames) properties[p] = null;
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
        }

        public Texture mainTexture { get => properties.TryGetValue("_MainTex", out var t) ? t as Texture : null; set => properties["_MainTex"] = value; }
        /// <summary>
        /// A property exists here only if it was named in the constructor or set since, while in
        /// Unity it depends on the shader.
        /// </summary>
        public bool HasProperty(string name) => properties.ContainsKey(name);
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class Renderer : Component
    {
        [NonSerialized] Material instance;
        public bool enabled = true;
        public Material sharedMaterial;
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = sharedMaterial = new Material(sharedMaterial);
                return instance;
            }
            set => instance = sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main => Host.Objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(new Vector3(p.x * Screen.width, p.y * Screen.height, 0f));
        public Ray ScreenPointToRay(Vector3 p)
        {
            var local = new Vector3((2f * p.x / Screen.width - 1f) * TanHalf * Aspect, (2f * p.y / Screen.height - 1f) * TanHalf, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (l.z * TanHalf) + 1f) * 0.5f * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var local = new Vector3((2f * p.x / Screen.width - 1f) * TanHalf * Aspect * p.z, (2f * p.y / Screen.height - 1f) * TanHalf * p.z, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] double startedAt = -1;
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        /// <summary>Every clip this source started, in order (stand-in only, for the host to read).</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        double Elapsed => Time.unscaledTimeAsDouble - startedAt;
        /// <summary>
        /// Pitch is ignored: a clip counts as playing for its length in unscaled time, while in
        /// Unity pitch changes how fast the clip runs.
        /// </summary>
        public bool isPlaying => startedAt >= 0 && clip != null && (loop || Elapsed < clip.length);
        public float time => isPlaying ? (float)(clip.length > 0 ? Elapsed % clip.length : 0) : 0f;

        public void Play() { startedAt = Time.unscaledTimeAsDouble; if (clip != null) played.Add(clip); }
        public void Stop() => startedAt = -1;
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) played.Add(oneShot); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                     + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        string state = "";
        public AnimatorCullingMode cullingMode;
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
        /// <summary>
        /// Always false here, and Play switches the state at once, whereas in Unity controller
        /// transitions can make this true.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out var v) ? v : 0;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3? destination;
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public float remainingDistance => destination.HasValue ? Vector3.Distance(transform.position, destination.Value) : 0f;

        /// <summary>
        /// The agent walks a straight line to the destination and ignores any NavMesh.
        /// SetDestination always succeeds and pathPending is always false, whereas Unity plans a
        /// path first.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        internal override void EngineUpdate()
        {
            velocity = Vector3.zero;
            if (!destination.HasValue || remainingDistance <= stoppingDistance || Time.deltaTime <= 0f) return;
            Vector3 next = Vector3.MoveTowards(transform.position, destination.Value, speed * Time.deltaTime);
            velocity = (next - transform.position) / Time.deltaTime;
            transform.position = next;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        /// <summary>
        /// Play only marks the director as playing. Nothing advances or ends the timeline here,
        /// unlike Unity, which plays it and stops at its end.
        /// </summary>
        public void Play() => state = PlayState.Playing;
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        /// <summary>
        /// Only names set earlier read back here, while Unity returns a value for any exposed
        /// parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "";
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);

        internal static void Loaded(string name)
        {
            active = name;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
        internal static void Reset() { active = ""; sceneLoaded = null; }
    }
}
