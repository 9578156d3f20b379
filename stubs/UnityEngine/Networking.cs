// Stand-in for UnityEngine.Networking: UnityWebRequest does real HTTP through HttpClient on a worker
// thread and completes on a later frame. The stand-in device's network is STANDIN_SERVER
// (default http://127.0.0.1:5080): every request whose host is not loopback goes there, path and
// query kept, so nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return t.LoadImage(m_Data) ? t : null;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => true;
        public void Dispose() { }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbHEAD = "HEAD", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Task<(long code, byte[] body, string error)> m_Task;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// In this stub the certificate handler is stored but SendWebRequest never consults it.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// In this stub redirectLimit and useHttpContinue are only stored. SendWebRequest never
        /// reads them, and redirects follow the HttpClient defaults. Unity applies both settings to
        /// the transfer.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// In this stub the progress values jump from 0 to 1 only once the request is done. Unity
        /// reports partial progress while data moves.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;
        public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => m_ResponseHeaders.TryGetValue(name.ToLowerInvariant(), out var v) ? v : null;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" });
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" });
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }
        public static UnityWebRequest Put(string uri, string bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")));
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        /// <summary>The address a request really goes to: loopback stays, any other host is the stand-in server.</summary>
        public static string Route(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            if (u.IsLoopback) return url;
            var server = Environment.GetEnvironmentVariable("STANDIN_SERVER");
            if (string.IsNullOrEmpty(server)) server = "http://127.0.0.1:5080";
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Operation.m_IsDone = () => isDone;
            string target;
            HttpRequestMessage msg;
            try
            {
                target = Route(url);
                msg = new HttpRequestMessage(new HttpMethod(method), target);
            }
            catch (Exception e)
            {
                Finish(0, new byte[0], "Cannot resolve destination host: " + e.Message);
                return m_Operation;
            }
            if (uploadHandler?.m_Data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.m_Data);
                string ct = m_Headers.TryGetValue("Content-Type", out var h) ? h : uploadHandler.contentType ?? "application/octet-stream";
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
            }
            foreach (var kv in m_Headers)
            {
                if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) msg.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            m_Task = Task.Run(async () =>
            {
                try
                {
                    using (var resp = await s_Client.SendAsync(msg, cts.Token))
                    {
                        var body = await resp.Content.ReadAsByteArrayAsync();
                        lock (m_ResponseHeaders)
                            foreach (var hh in resp.Headers.Concat(resp.Content.Headers)) m_ResponseHeaders[hh.Key.ToLowerInvariant()] = string.Join(",", hh.Value);
                        return ((long)resp.StatusCode, body, (string)null);
                    }
                }
                catch (OperationCanceledException) { return (0L, new byte[0], "Request timeout"); }
                catch (HttpRequestException) { return (0L, new byte[0], "Cannot connect to destination host"); }
                catch (Exception e) { return (0L, new byte[0], e.Message); }
            });
            Action hook = null;
            hook = () =>
            {
                if (!m_Task.IsCompleted) return;
                Player.RemoveFrameHook(hook);
                var (code, body, err) = m_Task.Result;
                Finish(code, body, err);
            };
            Player.AddFrameHook(hook);
            return m_Operation;
        }

        void Finish(long code, byte[] body, string err)
        {
            responseCode = code;
            if (downloadHandler != null) { downloadHandler.m_Data = body; downloadHandler.isDone = true; }
            if (err != null) { result = Result.ConnectionError; error = err; }
            else if (code >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {code} {((HttpStatusCode)code)}"; }
            else result = Result.Success;
            isDone = true;
        }

        /// <summary>
        /// In this stub Abort does nothing, so the request keeps running and still completes on a
        /// later frame. Unity cancels the transfer instead.
        /// </summary>
        public void Abort() { }
        /// <summary>
        /// In this stub Dispose is empty, so the disposeDownloadHandlerOnDispose,
        /// disposeUploadHandlerOnDispose and disposeCertificateHandlerOnDispose flags have no
        /// effect. Unity disposes the native request and the handlers those flags select.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        /// <summary>
        /// In this stub nonReadable is ignored and the texture is built exactly as in the
        /// one-argument overload. Unity makes the texture non-readable when nonReadable is true.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }
}
