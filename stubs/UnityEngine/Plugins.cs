// Stand-ins for the plug-ins the scripts use: audio (AudioSource, AudioClip, AudioMixer; nothing is
// heard), 2D physics (Rigidbody2D turns its transform by angularVelocity while simulated), the
// main-thread dispatcher, SocketIOUnity and its Newtonsoft serializer (on the real SocketIOClient
// package), Firebase's realtime database (values read from the local JSON file named by
// FIREBASE_DATABASE) and the Windows file browser namespace.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.JsonSerializer;
using UnityEngine;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip reports a length of one second here, where Unity gives the clip's real
        /// length.
        /// </summary>
        public float length => 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        /// <summary>The last clip started, kept so a test or the console can tell what sounded.</summary>
        public AudioClip lastPlayed { get; private set; }
        /// <summary>
        /// Here isPlaying stays true until Stop or Pause is called. In Unity it turns false on its
        /// own when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; lastPlayed = clip; }
        public void PlayOneShot(AudioClip c) { lastPlayed = c; }
        public void PlayOneShot(AudioClip c, float volumeScale) { lastPlayed = c; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        bool m_Hooked;
        float m_AngularVelocity;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public float drag { get; set; }
        public float mass { get; set; } = 1f;
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        public Vector2 velocity { get; set; }
        public float angularVelocity
        {
            get => m_AngularVelocity;
            set
            {
                m_AngularVelocity = value;
                if (m_Hooked) return;
                m_Hooked = true;
                Player.AddFrameHook(Step);
            }
        }
        /// <summary>
        /// Only rotation is simulated here. Velocity, gravity and mass never move the transform,
        /// unlike in Unity's physics.
        /// </summary>
        void Step()
        {
            if (m_Destroyed) { Player.RemoveFrameHook(Step); return; }
            if (!simulated || !gameObject.activeInHierarchy) return;
            transform.Rotate(0, 0, m_AngularVelocity * Time.deltaTime);
            if (angularDrag > 0) m_AngularVelocity *= 1f / (1f + Time.deltaTime * angularDrag);
        }
        /// <summary>
        /// Here the torque divided by mass is added to the spin at once. In Unity's default mode,
        /// torque is scaled by the body's inertia and the time step.
        /// </summary>
        public void AddTorque(float torque) { angularVelocity += torque / mass; }
        public void Sleep() { angularVelocity = 0; velocity = Vector2.zero; }
        public void WakeUp() { }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Collider : Behaviour { public bool isTrigger { get; set; } }
    public class Collider2D : Behaviour { public bool isTrigger { get; set; } }
    public class BoxCollider2D : Collider2D { }
    public class CircleCollider2D : Collider2D { }

    public sealed class GraphicsBuffer : IDisposable
    {
        public enum Target { Vertex = 1, Index = 2 }
        public void Dispose() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and stored here. Unity returns false for a parameter the mixer does
        /// not expose, and GetFloat reads exposed values without an earlier SetFloat.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);
    }
    public class AudioMixerGroup : Object { }
}

namespace PimDeWitte.UnityMainThreadDispatcher
{
    /// <summary>Runs queued actions on the main thread, in its Update.</summary>
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        static readonly Queue<Action> s_Queue = new Queue<Action>();
        static UnityMainThreadDispatcher s_Instance;

        public static UnityMainThreadDispatcher Instance()
        {
            if (!Exists()) throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
            return s_Instance;
        }
        public static bool Exists() => s_Instance != null;

        void Awake()
        {
            if (s_Instance == null) { s_Instance = this; DontDestroyOnLoad(gameObject); }
        }
        void OnDestroy() { if (s_Instance == this) s_Instance = null; }

        public void Update()
        {
            while (true)
            {
                Action a;
                lock (s_Queue) { if (s_Queue.Count == 0) return; a = s_Queue.Dequeue(); }
                try { a(); } catch (Exception e) { Player.LogException(e); }
            }
        }

        public void Enqueue(IEnumerator action) { lock (s_Queue) s_Queue.Enqueue(() => StartCoroutine(action)); }
        public void Enqueue(Action action) { Enqueue(ActionWrapper(action)); }
        public Task EnqueueAsync(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            Enqueue(ActionWrapper(() => { try { action(); tcs.TrySetResult(true); } catch (Exception e) { tcs.TrySetException(e); } }));
            return tcs.Task;
        }
        IEnumerator ActionWrapper(Action a) { a(); yield return null; }
    }
}

namespace SocketIOClient.Newtonsoft.Json
{
    /// <summary>The package's serializer interface over Newtonsoft.Json.</summary>
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        public JsonSerializerSettings Settings { get; set; } = new JsonSerializerSettings();
        /// <summary>
        /// Binary attachments are never split out here. Bytes is always empty, and incoming bytes
        /// are ignored when deserializing.
        /// </summary>
        public JsonSerializeResult Serialize(object[] data) => new JsonSerializeResult { Json = JsonConvert.SerializeObject(data, Settings), Bytes = new List<byte[]>() };
        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
        public T Deserialize<T>(string json, IList<byte[]> incomingBytes) => Deserialize<T>(json);
    }
}

/// <summary>SocketIOUnity: the real SocketIOClient.SocketIO, with the calls the scripts make. The
/// address goes to the stand-in device's network as UnityWebRequest's do.</summary>
public class SocketIOUnity : SocketIO
{
    public SocketIOUnity(string uri, SocketIOOptions options) : base(UnityEngine.Networking.UnityWebRequest.Route(uri), options) { }
    public SocketIOUnity(Uri uri, SocketIOOptions options) : this(uri.ToString(), options) { }

    public void Connect()
    {
        ConnectAsync().ContinueWith(t => { if (t.IsFaulted) Debug.LogWarning("Socket connect failed: " + t.Exception?.GetBaseException().Message); });
    }
    public void Disconnect()
    {
        DisconnectAsync().ContinueWith(t => { });
    }
    /// <summary>Sends the JSON text as one object argument.</summary>
    public void EmitStringAsJSON(string eventName, string json)
    {
        EmitAsync(eventName, JToken.Parse(json)).ContinueWith(t => { if (t.IsFaulted) Debug.LogWarning("Socket emit failed: " + t.Exception?.GetBaseException().Message); });
    }
}

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>The stand-in database needs no services; it is available when its file is named.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() =>
            Task.FromResult(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FIREBASE_DATABASE")) ? DependencyStatus.UnavailableOther : DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    /// <summary>
    /// This class is empty in this stub, while Firebase's class supplies ContinueWithOnMainThread.
    /// </summary>
    public static class TaskExtension { }
}

namespace Firebase.Database
{
    public sealed class DatabaseError
    {
        public string Message { get; internal set; }
    }

    public sealed class DataSnapshot
    {
        internal JToken m_Token;
        public bool Exists => m_Token != null && m_Token.Type != JTokenType.Null;
        /// <summary>
        /// An object or array gives its JSON text here, where Firebase gives a dictionary or a
        /// list.
        /// </summary>
        public object Value => m_Token is JValue v ? v.Value : m_Token?.ToString();
        public string Key { get; internal set; }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference GetReference(string path) => new DatabaseReference(path);
        public DatabaseReference RootReference => new DatabaseReference("");
    }

    /// <summary>A path in the local JSON file named by FIREBASE_DATABASE. ValueChanged fires on the main
    /// thread when a listener is added, and again whenever the value in the file changes, until the
    /// listener is removed (as in Firebase, a destroyed listener's object does not remove it).</summary>
    public sealed class DatabaseReference
    {
        static readonly Dictionary<(string, Delegate), Action> s_Hooks = new Dictionary<(string, Delegate), Action>();
        readonly string m_Path;
        internal DatabaseReference(string path) { m_Path = path; }
        /// <summary>
        /// The root reference has an empty key here, where Firebase gives null.
        /// </summary>
        public string Key => m_Path.Substring(m_Path.LastIndexOf('/') + 1);

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add
            {
                string last = null;
                bool first = true;
                float next = 0;
                Action hook = null;
                hook = () =>
                {
                    if (!first && Time.realtimeSinceStartup < next) return;
                    next = Time.realtimeSinceStartup + 1f;
                    var args = Read();
                    string now = args.DatabaseError?.Message ?? args.Snapshot.m_Token?.ToString(Formatting.None) ?? "<none>";
                    if (!first && now == last) return;
                    first = false;
                    last = now;
                    value(this, args);
                };
                s_Hooks[(m_Path, value)] = hook;
                Player.AddFrameHook(hook);
            }
            remove { if (s_Hooks.Remove((m_Path, value), out var hook)) Player.RemoveFrameHook(hook); }
        }

        ValueChangedEventArgs Read()
        {
            var file = Environment.GetEnvironmentVariable("FIREBASE_DATABASE");
            try
            {
                JToken token = JToken.Parse(File.ReadAllText(file));
                foreach (var part in m_Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    token = token?[part];
                return new ValueChangedEventArgs { Snapshot = new DataSnapshot { m_Token = token, Key = Key } };
            }
            catch (Exception e)
            {
                return new ValueChangedEventArgs { DatabaseError = new DatabaseError { Message = e.Message }, Snapshot = new DataSnapshot { Key = Key } };
            }
        }
    }
}

namespace AnotherFileBrowser.Windows
{
    public class BrowserProperties
    {
        public string title;
        public string filter;
        public int filterIndex;
        public string initialDir;
    }
}
