// Stand-in for Unity's runtime services: Time, Input, Application, Screen, Debug, PlayerPrefs (kept in
// the file named by UNITY_PREFS), SystemInfo (UNITY_DEVICE_ID), Resources, the Inspector attributes,
// assets (Sprite, Texture2D, AudioClip, ...) as blank placeholders, and the Android permission API.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = new Stopwatch();
        static double s_Last;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This value is only stored and drives nothing here; no fixed-step updates run from it.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        public static int frameCount => Player.s_Frame;

        internal static void Begin() { if (!s_Clock.IsRunning) s_Clock.Start(); }
        internal static void Advance()
        {
            Begin();
            double now = s_Clock.Elapsed.TotalSeconds;
            // Each frame's step is capped at 0.25 seconds here. Unity's cap is maximumDeltaTime,
            // which is one third of a second by default.
            float d = (float)Math.Min(now - s_Last, 0.25);
            s_Last = now;
            unscaledDeltaTime = d;
            unscaledTime += d;
            deltaTime = d * timeScale;
            time += deltaTime;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public struct LocationInfo
    {
        public float latitude, longitude, altitude;
    }
    public class LocationService
    {
        /// <summary>
        /// Location is never available here. Start moves straight to Failed, where Unity passes
        /// through Initializing and can reach Running.
        /// </summary>
        public bool isEnabledByUser => false;
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData => default;
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Start(float accuracy, float distance) => Start();
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly Queue<KeyCode> s_Pending = new Queue<KeyCode>();
        static readonly HashSet<KeyCode> s_Release = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static string inputString => "";
        public static LocationService location { get; } = new LocationService();
        public static bool multiTouchEnabled { get; set; }

        /// <summary>Presses a key: GetKeyDown holds for one frame, then GetKeyUp.</summary>
        public static void PressKey(KeyCode key) { lock (s_Pending) s_Pending.Enqueue(key); }

        /// <summary>
        /// At most one queued key is taken per frame. It is down and held that frame and up the
        /// next, so keys queued together arrive on successive frames.
        /// </summary>
        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (var k in s_Release) { s_Held.Remove(k); s_Up.Add(k); }
            s_Release.Clear();
            lock (s_Pending)
            {
                if (s_Pending.Count == 0) return;
                var k = s_Pending.Dequeue();
                s_Down.Add(k); s_Held.Add(k); s_Release.Add(k);
            }
        }

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        /// <summary>
        /// Mouse buttons, axes, text input and touch report nothing here. Only keys sent with
        /// PressKey register.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static float GetAxis(string axis) => 0f;
        public static float GetAxisRaw(string axis) => 0f;
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; } = true;
        public static bool isPlaying => Player.Running;
        public static bool isEditor => false;
        public static bool isFocused { get; internal set; } = true;
        public static bool isMobilePlatform => false;
        /// <summary>
        /// Platform, version, names and language are fixed values here, not read from build
        /// settings.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string version => "1.0";
        public static string productName => "Program";
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.DefaultCompany.Program";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath
        {
            get
            {
                var prefs = Environment.GetEnvironmentVariable("UNITY_PREFS");
                var dir = string.IsNullOrEmpty(prefs) ? Path.Combine(Path.GetTempPath(), "unity-persistent") : Path.GetDirectoryName(Path.GetFullPath(prefs));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>The stand-in device has a network while the stand-in server answers; probes decide.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action quitting;
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void RaiseLog(string msg, string stack, LogType type) => logMessageReceived?.Invoke(msg, stack, type);

        public static void Quit() { quitting?.Invoke(); Player.Quit(); }
        /// <summary>
        /// The exit code is ignored.
        /// </summary>
        public static void Quit(int code) => Quit();
        /// <summary>
        /// This only logs the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public struct Resolution { public int width, height; public int refreshRate; }

    public sealed class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays => new[] { main };
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size starts at 1920 by 1080 and changes only through SetResolution, which just
        /// stores the values.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        static void Write(string tag, object message, LogType type)
        {
            string text = message is Object o && Object.IsNull(o) ? "Null" : message?.ToString() ?? "Null";
            lock (s_Lock)
            {
                Console.Out.WriteLine($"[{tag}] {text}");
                Console.Out.Flush();
            }
            // Listeners get an empty stack trace and no context object, where Unity passes the
            // stack.
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) => Write("log", message, LogType.Log);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("warn", message, LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("error", message, LogType.Error);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Write("error", $"{e.GetType().Name}: {e.Message}\n{e.StackTrace}", LogType.Exception);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void Assert(bool condition) { if (!condition) Write("error", "Assertion failed", LogType.Assert); }
        public static void Assert(bool condition, object message) { if (!condition) Write("error", "Assertion failed: " + message, LogType.Assert); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "unity-prefs.json") : p;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var raw = JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JValue>>(File.ReadAllText(FilePath));
                        foreach (var kv in raw)
                            s_Values[kv.Key] = kv.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (object)(int)kv.Value
                                : kv.Value.Type == Newtonsoft.Json.Linq.JTokenType.Float ? (object)(float)kv.Value : (string)kv.Value;
                    }
                }
                catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + e.Message); }
                return s_Values;
            }
        }

        /// <summary>Forgets the values read, so the file is read again (another run of the player).</summary>
        public static void Reload() { s_Values = null; }

        /// <summary>
        /// Each change is written to the file at once, where Unity writes on Save or on quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
            }
            catch (Exception e) { Console.Error.WriteLine("PlayerPrefs: " + e.Message); }
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        /// <summary>
        /// Device facts are fixed here, apart from the identifier, which UNITY_DEVICE_ID may set.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") is string s && s != "" ? s : "standin-device-0001";
        public static string deviceModel => "Stand-in PC";
        public static string deviceName => "standin";
        public static string operatingSystem => "Linux";
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    public static class Resources
    {
        /// <summary>Loads an asset from the Resources folder beside the program. A ScriptableObject is read
        /// from PATH.json; art that the folder lacks is a blank placeholder named after the path.</summary>
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(TextAsset))
                return File.Exists(file + ".txt") ? new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) } : null;
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(AudioClip))
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path;
                return asset;
            }
            return null;
        }
        /// <summary>
        /// This always returns an empty array here, while Unity returns every matching asset under
        /// the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; } = "";
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; } = 2;
        public virtual int height { get; protected set; } = 2;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal byte[] m_Data = new byte[0];
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public bool LoadImage(byte[] data)
        {
            // Any data of 24 bytes or more is accepted without decoding. Only a PNG header sets
            // the size, and other images keep the old size, where Unity decodes the data and
            // rejects invalid data.
            if (data == null || data.Length < 24) return false;
            m_Data = data;
            // PNG: width and height are big-endian ints at bytes 16 and 20.
            if (data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
        /// <summary>
        /// This returns the bytes last loaded, not an encoding of the pixels.
        /// </summary>
        public byte[] EncodeToPNG() => m_Data;
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { }
        /// <summary>
        /// Pixels are not stored here. SetPixel is ignored and GetPixel always gives white.
        /// </summary>
        public Color GetPixel(int x, int y) => Color.white;
    }

    public class RenderTexture : Texture { }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; }
        public void SetFloat(string n, float v) { }
        public void SetColor(string n, Color c) { }
    }
    /// <summary>
    /// This gives a shader for any name, where Unity returns null when none is found.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) => new Shader { name = n }; }
    public class Font : Object { }
    public class Mesh : Object { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns any camera found, not the one tagged MainCamera as in Unity.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public Color backgroundColor { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Points pass through unchanged; no projection is applied.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public static void ForceUpdateCanvases() { }
    }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Animator calls do nothing here.
        /// </summary>
        public void Play(string state) { }
        public void SetTrigger(string n) { }
        public void SetBool(string n, bool v) { }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    // ---------- attributes ----------
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } }
    [AttributeUsage(AttributeTargets.Field)] public class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
}

namespace UnityEngine.Android
{
    /// <summary>Stand-in for Android's runtime permissions: the desktop player has them all.</summary>
    public struct Permission
    {
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string CoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
