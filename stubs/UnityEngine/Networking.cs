// Stand-in for the engine's web requests (WWW, UnityEngine.Networking.UnityWebRequest):
// real HTTP through System.Net (to the stand-in servers on 127.0.0.1), run on a worker thread and finished in the frame
// loop, so a coroutine that yields a request waits for it. "file://" addresses and plain paths read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    /// <summary>One HTTP exchange on a worker thread; its end is handed to the frame loop.</summary>
    internal sealed class WebTransfer
    {
        static int inFlight;
        static readonly object gate = new object();

        public string Url;
        public string Method = "GET";
        public byte[] Body;
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
        public int TimeoutSeconds;
        public bool Aborted;

        public bool Done;
        public byte[] Data = new byte[0];
        public long Code;
        public string Error;
        public bool NetworkError;
        public float Progress;

        /// <summary>Starts the exchange; finished runs in the frame loop once it ended.</summary>
        public void Start(Action finished)
        {
            lock (gate) inFlight++;
            // A thread of its own: a request blocks on its answer, which would hold the thread pool the TLS streams need.
            new Thread(() =>
            {
                Run();
                EngineLoop.RunOnMainThread(() =>
                {
                    Done = true;
                    Progress = 1f;
                    finished?.Invoke();
                });
                lock (gate)
                {
                    inFlight--;
                    Monitor.PulseAll(gate);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Gives the exchanges under way up to the given real time to end, as a frame of the engine lasts.</summary>
        internal static void WaitForPending(int milliseconds)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            lock (gate)
            {
                while (inFlight > 0)
                {
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) break;
                    Monitor.Wait(gate, left);
                }
            }
        }

        void Run()
        {
            try
            {
                if (Url == null) throw new ArgumentException("URL is null");
                if (Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !Url.Contains("://"))
                {
                    var path = Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(Url).LocalPath) : Url;
                    if (!File.Exists(path))
                    {
                        NetworkError = true;
                        Error = "Cannot open file " + path;
                        return;
                    }
                    Data = File.ReadAllBytes(path);
                    Code = 200;
                    return;
                }
                var request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = Method;
                if (request.RequestUri.IsLoopback) request.Proxy = null;
                if (TimeoutSeconds > 0) request.Timeout = request.ReadWriteTimeout = TimeoutSeconds * 1000;
                foreach (var h in Headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                    else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) request.UserAgent = h.Value;
                    else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) request.Accept = h.Value;
                    else request.Headers[h.Key] = h.Value;
                }
                if (Body != null && Method != "GET" && Method != "HEAD")
                {
                    if (request.ContentType == null) request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = Body.Length;
                    using (var s = request.GetRequestStream()) s.Write(Body, 0, Body.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse failed) { response = failed; }
                using (response)
                {
                    Code = (long)response.StatusCode;
                    using (var s = response.GetResponseStream())
                    using (var m = new MemoryStream())
                    {
                        if (s != null) s.CopyTo(m);
                        Data = m.ToArray();
                    }
                    if (Code >= 400) Error = "HTTP/1.1 " + Code + " " + response.StatusDescription;
                }
            }
            catch (Exception e)
            {
                NetworkError = true;
                Error = e is WebException we && we.Status == WebExceptionStatus.Timeout ? "Request timeout" : "Cannot connect to destination host";
                Data = new byte[0];
            }
            if (Aborted)
            {
                NetworkError = true;
                Error = "Request aborted";
            }
        }

    }

    /// <summary>A request that starts when made; a coroutine that yields it waits until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer transfer;

        public WWW(string url)
        {
            this.url = url;
            transfer = new WebTransfer { Url = url };
            transfer.Start(null);
        }

        public string url { get; }
        public bool isDone { get { return transfer.Done; } }
        public float progress { get { return transfer.Progress; } }
        public string error { get { return transfer.Done ? transfer.Error : null; } }
        public byte[] bytes { get { return transfer.Done ? transfer.Data : new byte[0]; } }
        public string text { get { return transfer.Done ? Encoding.UTF8.GetString(transfer.Data) : ""; } }
        /// <summary>A new texture of the downloaded image each time it is read.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (transfer.Done) t.LoadImage(transfer.Data);
                return t;
            }
        }
        public override bool keepWaiting { get { return !transfer.Done; } }
        /// <summary>
        /// Unlike Unity, which stops the download on Dispose, this transfer keeps running to its
        /// end. The flag only makes Run report a network error with "Request aborted", and only if
        /// it is set before Run reaches its final check.
        /// </summary>
        public void Dispose() { transfer.Aborted = true; }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { isDone = false; }
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data != null ? Encoding.UTF8.GetString(data) : null; } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly byte[] body;
        WebTransfer transfer;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }
        UnityWebRequest(string url, string method, byte[] body) : this(url, method)
        {
            this.body = body;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(postData ?? ""));
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get { return transfer != null && transfer.Done; } }
        public bool isNetworkError { get { return isDone && transfer.NetworkError; } }
        public bool isHttpError { get { return isDone && !transfer.NetworkError && transfer.Code >= 400; } }
        public string error { get { return isDone ? transfer.Error : null; } }
        public long responseCode { get { return isDone ? transfer.Code : 0; } }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            transfer = new WebTransfer { Url = url, Method = method, Body = body, TimeoutSeconds = timeout };
            foreach (var h in headers) transfer.Headers[h.Key] = h.Value;
            transfer.Start(() =>
            {
                if (downloadHandler != null) downloadHandler.data = transfer.Data;
                op.Complete();
            });
            return op;
        }
        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, which releases the request's resources
        /// here. A sent transfer still runs to its end, and its finish callback still fills
        /// downloadHandler and completes the operation.
        /// </summary>
        public void Dispose() { }
    }
}
