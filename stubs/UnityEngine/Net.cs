// A plain stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest doing real HTTP over HttpClient, asynchronously.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Http
    {
        internal static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        internal static string Fix(string url) => url.Contains("://") ? url : "http://" + url;
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => mFields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value))));
    }

    /// <summary>One HTTP exchange: isDone turns true when the reply is in.</summary>
    public class WWW : IDisposable
    {
        volatile bool mDone;
        string mError;
        byte[] mBytes = new byte[0];
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public string url { get; }
        public WWW(string url) : this(url, null, null, "GET") { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, "POST") { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, "POST") { }
        WWW(string url, byte[] body, Dictionary<string, string> headers, string method)
        {
            this.url = url;
            var req = new HttpRequestMessage(new HttpMethod(method), Http.Fix(url));
            if (body != null)
            {
                req.Content = new ByteArrayContent(body);
                req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
            }
            if (headers != null) foreach (var h in headers) { if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(h.Value); } else req.Headers.TryAddWithoutValidation(h.Key, h.Value); }
            Task.Run(async () =>
            {
                try
                {
                    using var resp = await Http.sClient.SendAsync(req);
                    mBytes = await resp.Content.ReadAsByteArrayAsync();
                    // Unity's WWW also records the status line under a STATUS key; only the
                    // reply's own headers are copied here, so no STATUS entry appears.
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    if (!resp.IsSuccessStatusCode) mError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { mError = e.Message; }
                mDone = true;
            });
        }
        public bool isDone => mDone;
        public string error => mDone ? mError : null;
        public byte[] bytes => mBytes;
        public string text => Encoding.UTF8.GetString(mBytes);
        /// <summary>
        /// bytesDownloaded, progress and uploadProgress stay at zero until the whole reply is in,
        /// then jump to full; Unity's WWW updates them as data moves.
        /// </summary>
        public int bytesDownloaded => mBytes.Length;
        public float progress => mDone ? 1 : 0;
        public float uploadProgress => mDone ? 1 : 0;
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
        /// <summary>
        /// Empty here, so disposing neither cancels the pending request nor frees anything, whereas
        /// Unity's Dispose aborts a download still running.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection { string sectionName { get; } byte[] sectionData { get; } string fileName { get; } string contentType { get; } }

    public class DownloadHandler
    {
        internal byte[] mData = new byte[0];
        public byte[] data => mData;
        public string text => Encoding.UTF8.GetString(mData);
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class UploadHandler { internal byte[] mData; internal string mContentType; public byte[] data => mData; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { mData = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string mMethod;
        readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> mRespHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly System.Threading.CancellationTokenSource mCancel = new System.Threading.CancellationTokenSource();
        UnityWebRequestAsyncOperation mOp;
        volatile bool mDone;
        long mCode;
        string mError;

        public const string kHttpVerbPOST = "POST";
        public UnityWebRequest(string url, string method) { this.url = url; mMethod = method; }
        public string url { get; set; }
        /// <summary>
        /// Every request starts with a DownloadHandler here; in Unity a request built with this
        /// constructor has none until one is set.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Stored but never read when sending.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool isDone => mDone;
        public string error => mError;
        public long responseCode => mCode;
        /// <summary>
        /// Unity reports fractions as bytes move; here download progress is 0 or 1, and upload
        /// progress is 0 before sending, 0.5 while in flight and 1 when done.
        /// </summary>
        public float downloadProgress => mDone ? 1 : 0;
        public float uploadProgress => mDone || mOp != null ? (mDone ? 1 : 0.5f) : 0;
        public ulong downloadedBytes => (ulong)(downloadHandler?.mData.Length ?? 0);
        public string GetResponseHeader(string name) => mRespHeaders.TryGetValue(name, out var v) ? v : null;
        public void SetRequestHeader(string name, string value) => mHeaders[name] = value;

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");
        public static UnityWebRequest Head(string url) => new UnityWebRequest(url, "HEAD");
        public static UnityWebRequest Delete(string url) => new UnityWebRequest(url, "DELETE");
        public static UnityWebRequest Put(string url, byte[] body) => new UnityWebRequest(url, "PUT") { uploadHandler = new UploadHandlerRaw(body) { mContentType = "application/octet-stream" } };
        public static UnityWebRequest Put(string url, string body) => Put(url, Encoding.UTF8.GetBytes(body ?? ""));
        public static UnityWebRequest Post(string url, string postData) => Form(url, Encoding.UTF8.GetBytes(postData ?? ""), "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string url, WWWForm form) => Form(url, form.data, "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string url, Dictionary<string, string> fields)
        { var f = new WWWForm(); foreach (var kv in fields) f.AddField(kv.Key, kv.Value); return Post(url, f); }
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> sections) => Post(url, sections, Encoding.ASCII.GetBytes("----" + Guid.NewGuid().ToString("N")));
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> sections, byte[] boundary)
        {
            string b = Encoding.ASCII.GetString(boundary);
            var ms = new System.IO.MemoryStream();
            void W(string s) { var d = Encoding.UTF8.GetBytes(s); ms.Write(d, 0, d.Length); }
            foreach (var s in sections)
            {
                W("--" + b + "\r\nContent-Disposition: form-data; name=\"" + s.sectionName + "\"" + (s.fileName != null ? "; filename=\"" + s.fileName + "\"" : "") + "\r\n");
                if (s.contentType != null) W("Content-Type: " + s.contentType + "\r\n");
                W("\r\n"); ms.Write(s.sectionData ?? new byte[0], 0, s.sectionData?.Length ?? 0); W("\r\n");
            }
            W("--" + b + "--\r\n");
            return Form(url, ms.ToArray(), "multipart/form-data; boundary=" + b);
        }
        static UnityWebRequest Form(string url, byte[] body, string type) => new UnityWebRequest(url, "POST") { uploadHandler = new UploadHandlerRaw(body) { mContentType = type } };

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        /// <summary>
        /// Unity throws when a request is sent a second time; here calling this again starts
        /// another exchange.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            mOp = new UnityWebRequestAsyncOperation();
            var req = new HttpRequestMessage(new HttpMethod(mMethod), Http.Fix(url));
            if (uploadHandler?.mData != null)
            {
                req.Content = new ByteArrayContent(uploadHandler.mData);
                req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(uploadHandler.mContentType ?? "application/octet-stream");
            }
            foreach (var h in mHeaders)
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(h.Value); }
                else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task.Run(async () =>
            {
                try
                {
                    using var resp = await Http.sClient.SendAsync(req, mCancel.Token);
                    mCode = (long)resp.StatusCode;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) mRespHeaders[h.Key] = string.Join(",", h.Value);
                    if (downloadHandler != null) downloadHandler.mData = await resp.Content.ReadAsByteArrayAsync();
                    if (mCode >= 400) mError = "HTTP/1.1 " + mCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { mError = mCancel.IsCancellationRequested ? "Request aborted" : e.Message; }
                mDone = true; mOp.mDone = true;
            });
            return mOp;
        }
        public void Abort() => mCancel.Cancel();
        /// <summary>
        /// Empty here: unlike Unity, disposing does not abort a request in flight; only Abort
        /// cancels it.
        /// </summary>
        public void Dispose() { }
    }
}
