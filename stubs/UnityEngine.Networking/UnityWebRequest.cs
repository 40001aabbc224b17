// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWWForm, handed on to HttpClient. Absolute
// http(s) addresses go to the GAME_SERVER setting (or UnityWebRequest.ServerOverride) when one is set, keeping path
// and query; other addresses are read as local files. The frame loop waits for the answer (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        /// <summary>The fields urlencoded, as Unity sends a form without files.</summary>
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>Host/tests: the base URL every absolute http(s) request goes to; starts as GAME_SERVER.</summary>
        public static string ServerOverride = Environment.GetEnvironmentVariable("GAME_SERVER");

        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly string method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<(long code, byte[] body)> task;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; }
        public UploadHandler uploadHandler { get; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone => operation?.isDone == true;
        /// <summary>
        /// This stub reports progress only as 0 before the request finishes and 1 after it, whereas
        /// Unity reports the download progress in between.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST", new DownloadHandler(), new UploadHandler((formData ?? new WWWForm()).data));

        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetRequestHeader(string name) => headers.TryGetValue(name, out string v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            operation = new UnityWebRequestAsyncOperation(this);
            bool web = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            // A timeout of 0 gives 30 seconds in this stub, whereas in Unity a timeout of 0 means
            // the request never times out.
            int seconds = timeout > 0 ? timeout : 30;
            task = web ? Fetch(Address(url), seconds) : Task.Run(() => (200L, File.ReadAllBytes(url.StartsWith("file:") ? new Uri(url).LocalPath : url)));
            return operation;
        }

        /// <summary>The address the request really goes to: the server setting's base with the code's path and query.</summary>
        static string Address(string url) =>
            string.IsNullOrEmpty(ServerOverride) ? url : ServerOverride.TrimEnd('/') + new Uri(url).PathAndQuery;

        async Task<(long, byte[])> Fetch(string address, int seconds)
        {
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
            using (var message = new HttpRequestMessage(new HttpMethod(method), address))
            {
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                foreach (var h in headers)
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false))
                    return ((long)response.StatusCode, await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            }
        }

        /// <summary>Waits for the answer (bounded by the timeout) and fills in the result.</summary>
        internal void Complete()
        {
            try
            {
                if (!task.Wait(TimeSpan.FromSeconds((timeout > 0 ? timeout : 30) + 1)))
                    throw new TimeoutException("Request timeout");
                (responseCode, byte[] body) = task.Result;
                downloadHandler?.Receive(body);
                isHttpError = responseCode >= 400;
                if (isHttpError)
                    error = "HTTP/1.1 " + responseCode + " " + (System.Net.HttpStatusCode)responseCode;
            }
            catch (Exception e)
            {
                Exception inner = e is AggregateException a ? a.GetBaseException() : e;
                isNetworkError = true;
                error = inner is TaskCanceledException ? "Request timeout" : inner.Message;
                downloadHandler?.Receive(new byte[0]);
            }
        }

        /// <summary>
        /// This stub's Dispose does nothing, whereas Unity's frees the request's native resources
        /// and, by default, also disposes its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        internal override void Poll()
        {
            if (isDone)
                return;
            webRequest.Complete();
            Finish();
        }
    }
}
