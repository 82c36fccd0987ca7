// Stand-in for UnityEngine.Networking: UnityWebRequest really sends HTTP through one shared HttpClient.
// The request runs on a task; its results (status, body, error) are copied into the request on the main
// thread when isDone is read and the task has finished. Upload and download handlers hold the bytes;
// DownloadHandlerAssetBundle reads the plain bundle format (see AssetBundle.cs).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        /// <summary>
        /// text always decodes these bytes as UTF-8 and ignores any charset the response names.
        /// Unity's handler takes the charset from the Content-Type header and falls back to UTF-8
        /// only when none is given.
        /// </summary>
        byte[] m_Data;

        /// <summary>The body as UTF-8 text ("" when there is none).</summary>
        public string text => m_Data != null && m_Data.Length > 0 ? Encoding.UTF8.GetString(m_Data) : "";

        public bool isDone { get; internal set; }

        internal virtual void ReceiveData(byte[] data)
        {
            m_Data = data;
            isDone = true;
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string m_Url;

        /// <summary>
        /// crc and hash are ignored here, so there is no CRC check and no caching. In Unity, a
        /// nonzero crc that does not match the downloaded bundle makes the load fail.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Url = url; }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { m_Url = url; }

        /// <summary>The bundle read from the downloaded bytes (null until a download succeeds).</summary>
        public AssetBundle assetBundle { get; private set; }

        internal override void ReceiveData(byte[] data)
        {
            base.ReceiveData(data);
            assetBundle = AssetBundle.FromBytes(BundleName(m_Url), data);
        }

        internal void Fail() => assetBundle = null;

        static string BundleName(string url)
        {
            var path = url ?? "";
            int q = path.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) path = path.Substring(0, q);
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null || !(www.downloadHandler is DownloadHandlerAssetBundle h))
                throw new InvalidOperationException("The request has no DownloadHandlerAssetBundle.");
            // An unfinished request gives null here. Unity's GetContent throws an
            // InvalidOperationException when the request is not done yet.
            return www.isDone ? h.assetBundle : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        sealed class Result
        {
            public long Code;
            public string Reason;
            public byte[] Body;
            public string Error;
            public bool NetworkError;
        }

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<Result> m_Task;
        CancellationTokenSource m_Cancel;
        bool m_Done, m_Disposed;

        public UnityWebRequest() { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary>Seconds; 0 means no time-out.</summary>
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        /// <summary>True once the response (or a failure) is in; reading it takes the finished task's results.</summary>
        public bool isDone
        {
            get
            {
                if (!m_Done && m_Task != null && m_Task.IsCompleted) Complete(m_Task.Result);
                return m_Done;
            }
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        /// <summary>postData is sent URL-encoded as application/x-www-form-urlencoded, as Unity does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? "")))
            {
                contentType = "application/x-www-form-urlencoded",
            };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);

        public static UnityWebRequest GetAssetBundle(string uri, uint crc) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, hash, crc), null);

        public void SetRequestHeader(string name, string value)
        {
            if (m_Task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be modified");
            // Any non-empty name is stored and later passed to HttpClient. Unity refuses headers
            // the system sets itself, such as Host or Connection, with an exception.
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_Headers[name] = value ?? "";
        }

        public string GetRequestHeader(string name) => m_Headers.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (m_Task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            var message = BuildMessage(out string failure);
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            m_Task = message == null
                ? Task.FromResult(new Result { Error = failure, NetworkError = true })
                : Task.Run(() => Send(message, m_Cancel.Token, timeout));
            return new UnityWebRequestAsyncOperation(this);
        }

        HttpRequestMessage BuildMessage(out string failure)
        {
            failure = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                failure = "Cannot resolve destination host";
                return null;
            }
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), uri);
            if (uploadHandler?.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                var type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                if (MediaTypeHeaderValue.TryParse(type, out var mediaType)) message.Content.Headers.ContentType = mediaType;
            }
            foreach (var h in m_Headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        static async Task<Result> Send(HttpRequestMessage message, CancellationToken token, int timeout)
        {
            try
            {
                using (message)
                using (var response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    return new Result { Code = (long)response.StatusCode, Reason = response.ReasonPhrase, Body = body };
                }
            }
            catch (OperationCanceledException)
            {
                return new Result { Error = timeout > 0 ? "Request timeout" : "Request aborted", NetworkError = true };
            }
            catch (Exception e)
            {
                var inner = e.InnerException != null ? e.InnerException.Message : e.Message;
                return new Result { Error = "Cannot connect to destination host (" + inner + ")", NetworkError = true };
            }
        }

        void Complete(Result r)
        {
            m_Done = true;
            responseCode = r.Code;
            if (r.NetworkError)
            {
                isNetworkError = true;
                error = r.Error;
                (downloadHandler as DownloadHandlerAssetBundle)?.Fail();
                return;
            }
            // Every code outside 200 to 299 counts as an HTTP error here, while Unity flags only
            // codes of 400 and up. For example, a 304 sets isHttpError and an error string here.
            // With a DownloadHandlerAssetBundle it also makes the bundle null, where Unity would
            // report no error.
            isHttpError = r.Code < 200 || r.Code >= 300;
            if (isHttpError) error = ("HTTP/1.1 " + r.Code + " " + r.Reason).TrimEnd();
            if (downloadHandler is DownloadHandlerAssetBundle bundle && isHttpError) bundle.Fail();
            else downloadHandler?.ReceiveData(r.Body ?? new byte[0]);
        }

        /// <summary>Ends a request in progress: it is done, with a network error "Request aborted".</summary>
        public void Abort()
        {
            if (m_Task == null || isDone) return;
            m_Cancel?.Cancel();
            Complete(new Result { Error = "Request aborted", NetworkError = true });
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            Abort();
            m_Disposed = true;
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
