// Stand-in for UnityEngine.KeyCode (Unity's own values, since scripts do KeyCode arithmetic),
// UnityEngine.JsonUtility (Unity's rules, over Newtonsoft.Json) and UnityEngine.SceneManagement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's KeyCode is declared here. Names Unity also defines, such as F13 to F15,
    /// Mouse3 to Mouse6 or the joystick buttons, do not exist in this stub, so parsing them by name
    /// fails.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class JsonUtility
    {
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Player.SerializedFields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Error = (s, e) => e.ErrorContext.Handled = e.ErrorContext.Member != null,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        static JToken CheckObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (token.Type != JTokenType.Object) throw new ArgumentException("JSON must represent an object type.");
            return token;
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            var token = CheckObject(json);
            var o = Activator.CreateInstance(type, true);
            Fill(token, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => Fill(CheckObject(json), objectToOverwrite);

        static void Fill(JToken token, object target)
        {
            using (var reader = token.CreateReader())
                JsonSerializer.Create(s_Settings).Populate(reader, target);
            Defaults(target, 0);
        }

        // Unity never leaves a serialized string, array, list or [Serializable] class null.
        static void Defaults(object o, int depth)
        {
            if (o == null || depth > 8) return;
            foreach (var f in Player.SerializedFields(o.GetType()))
            {
                var v = f.GetValue(o);
                var t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && depth < 6) v = Activator.CreateInstance(t);
                    if (v != null) f.SetValue(o, v);
                }
                if (v is System.Collections.IList l) { foreach (var x in l) if (x != null && !x.GetType().IsPrimitive && !(x is string)) Defaults(x, depth + 1); }
                else if (v != null && t.IsClass && !(v is string) && !(v is Object)) Defaults(v, depth + 1);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int m_Handle;
        public Scene(int handle, string name, int buildIndex) { m_Handle = handle; this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        /// <summary>
        /// This is always true in this stub, whereas Unity reports whether the scene has finished
        /// loading.
        /// </summary>
        public bool isLoaded => true;
        public int handle => m_Handle;
        /// <summary>
        /// Validity here rests on the build index alone, so a scene with index -1 counts as
        /// invalid. Unity judges a scene by its handle, and a valid scene there can have build
        /// index -1, for example one made with CreateScene.
        /// </summary>
        public bool IsValid() => buildIndex >= 0;
        public GameObject[] GetRootGameObjects() => Player.RootObjects().Where(g => !g.m_DontDestroy).ToArray();
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Player.SceneCount;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// Every load is reported as Single here, since the loads below ignore the mode.
        /// </summary>
        internal static void RaiseSceneLoaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);

        public static Scene GetActiveScene() => Player.ActiveScene;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// The mode is ignored in this stub, so every load replaces the scene as Single does.
        /// Unity's Additive mode keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Player.RequestScene(Player.SceneIndex(sceneName)))
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!Player.RequestScene(sceneBuildIndex))
                Debug.LogError($"Scene with build index: {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings");
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return Player.SceneOperation(); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return Player.SceneOperation(); }
    }
}
