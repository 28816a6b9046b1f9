// Stands in for UnityEngine.Networking.UnityWebRequest: the request is handed on to System.Net's HttpWebRequest
// (which follows the machine's proxy settings, e.g. the http_proxy variable under Mono) on a background thread;
// file:// URLs are read from disk. The result is set before isDone turns true; `completed` fires on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST",
            kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        readonly object gate = new object();
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        UnityWebRequestAsyncOperation operation;
        HttpWebRequest http;
        Timer timeoutTimer;
        volatile bool sent, done, aborted, timedOut, disposed;
        long contentLength = -1;
        long received;
        long uploaded;
        string _url;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri?.AbsoluteUri) { }
        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri?.AbsoluteUri, method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(uri?.AbsoluteUri, method, downloadHandler, uploadHandler) { }

        public string url
        {
            get => _url;
            set { CheckNotSent(); _url = value; }
        }
        public Uri uri { get => string.IsNullOrEmpty(_url) ? null : new Uri(_url); set => url = value?.AbsoluteUri; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public bool isDone => done;
        internal bool wasAborted => aborted;
        public bool isModifiable => !sent;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public long responseCode { get; private set; }
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public ulong uploadedBytes => (ulong)Interlocked.Read(ref uploaded);
        public float downloadProgress
        {
            get
            {
                if (done) return 1f;
                if (!sent) return -1f;
                long len = Interlocked.Read(ref contentLength);
                return len > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref received) / len) : 0f;
            }
        }
        public float uploadProgress
        {
            get
            {
                if (done) return 1f;
                if (!sent) return -1f;
                int n = uploadHandler?.data?.Length ?? 0;
                return n == 0 ? 0f : Mathf.Clamp01((float)Interlocked.Read(ref uploaded) / n);
            }
        }

        // --- factories, as Unity's
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
                r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeURL(postData)))
                { contentType = "application/x-www-form-urlencoded" };
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                byte[] body = formData.data;
                if (body.Length > 0) r.uploadHandler = new UploadHandlerRaw(body);
                foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            }
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] body = SerializeSimpleForm(formFields);
            if (body.Length > 0) r.uploadHandler = new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" };
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType };
            return r;
        }

        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            var sb = new StringBuilder();
            if (formFields != null)
                foreach (var kv in formFields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(EscapeURL(kv.Key)).Append('=').Append(EscapeURL(kv.Value ?? ""));
                }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if (c == ' ') sb.Append('+');
                else if (char.IsLetterOrDigit(c) && c < 128 || "-_.*".IndexOf(c) >= 0) sb.Append(c);
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        /// <summary>
        /// The encoding argument is ignored here, so escaped bytes are always decoded as UTF-8.
        /// Unity decodes them with the encoding that is passed in.
        /// </summary>
        public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);

        // --- headers
        public void SetRequestHeader(string name, string value)
        {
            CheckNotSent();
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            requestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name)
        {
            lock (gate) return responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        }
        public Dictionary<string, string> GetResponseHeaders()
        {
            lock (gate) return responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders);
        }

        // --- sending
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            sent = true;
            operation = new UnityWebRequestAsyncOperation(this);
            if (downloadHandler != null) downloadHandler.owner = this;
            if (timeout > 0)
            {
                timeoutTimer = new Timer(_ => { if (!done) { timedOut = true; Stop(); } }, null, timeout * 1000L, Timeout.Infinite);
            }
            new Thread(Run) { IsBackground = true, Name = "UnityWebRequest" }.Start();
            return operation;
        }
        [Obsolete("Use SendWebRequest.")] public AsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (!sent || done) return;
            aborted = true;
            Stop();
        }

        void Stop() { try { http?.Abort(); } catch { } }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }

        void CheckNotSent()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its URL cannot be altered");
        }

        void Run()
        {
            Result res = Result.Success;
            string err = null;
            try
            {
                if (string.IsNullOrEmpty(_url)) throw new FailedException(Result.ConnectionError, "Cannot connect to destination host");
                string path = LocalPath(_url);
                if (path != null) RunFile(path); else RunHttp();
                if (aborted) throw new FailedException(Result.ConnectionError, "Request aborted");
                if (responseCode >= 400)
                {
                    res = Result.ProtocolError;
                    err = "HTTP/1.1 " + responseCode + " " + ReasonPhrase((int)responseCode);
                }
            }
            catch (FailedException e) { res = aborted ? Result.ConnectionError : e.result; err = aborted ? "Request aborted" : e.Message; }
            catch (WebException e)
            {
                res = Result.ConnectionError;
                err = aborted ? "Request aborted" : timedOut ? "Request timeout" : e.Status switch
                {
                    WebExceptionStatus.NameResolutionFailure or WebExceptionStatus.ProxyNameResolutionFailure => "Cannot resolve destination host",
                    WebExceptionStatus.ConnectFailure => "Cannot connect to destination host",
                    WebExceptionStatus.Timeout => "Request timeout",
                    WebExceptionStatus.SecureChannelFailure or WebExceptionStatus.TrustFailure => "Unable to complete SSL connection",
                    _ => e.Message,
                };
            }
            catch (Exception e)
            {
                res = aborted || timedOut ? Result.ConnectionError : Result.DataProcessingError;
                err = aborted ? "Request aborted" : timedOut ? "Request timeout" : e.Message;
            }
            try { downloadHandler?.Finish(); } catch (Exception e) { if (res == Result.Success) { res = Result.DataProcessingError; err = e.Message; } }
            lock (gate) { result = res; error = err; }
            timeoutTimer?.Dispose();
            done = true;
            operation.Finish();
        }

        // "file:///tmp/a.png" -> "/tmp/a.png"; "file:///C:/a.png" -> "C:/a.png"; bare absolute paths are files too.
        static string LocalPath(string u)
        {
            if (u.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(u.Substring(5)).TrimStart('/', '\\');
                return p.Length > 1 && p[1] == ':' && Path.DirectorySeparatorChar == '\\' ? p : "/" + p;
            }
            if (u.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(u)) return u;
            return null;
        }

        void RunFile(string path)
        {
            if (!File.Exists(path)) throw new FailedException(Result.ConnectionError, "Cannot connect to destination host");
            using (var fs = File.OpenRead(path))
            {
                Interlocked.Exchange(ref contentLength, fs.Length);
                downloadHandler?.ContentLength((ulong)fs.Length);
                if (method != kHttpVerbHEAD) Pump(fs);
            }
        }

        void RunHttp()
        {
            string u = _url.IndexOf("://", StringComparison.Ordinal) < 0 ? "http://" + _url : _url;
            var req = (HttpWebRequest)WebRequest.Create(u);
            http = req;
            if (aborted || timedOut) req.Abort();
            req.Method = method ?? kHttpVerbGET;
            req.AllowAutoRedirect = redirectLimit > 0;
            if (redirectLimit > 0) req.MaximumAutomaticRedirections = redirectLimit;
            req.ServicePoint.Expect100Continue = useHttpContinue;
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            req.UserAgent = "UnityPlayer (UnityWebRequest/1.0)";
            if (certificateHandler != null)
                req.ServerCertificateValidationCallback = (s, cert, chain, errs) =>
                    errs == System.Net.Security.SslPolicyErrors.None || certificateHandler.Validate(cert?.GetRawCertData());
            foreach (var h in requestHeaders) SetHeader(req, h.Key, h.Value);
            byte[] body = uploadHandler?.data;
            if (body != null && body.Length > 0)
            {
                if (!requestHeaders.ContainsKey("Content-Type")) req.ContentType = uploadHandler.contentType ?? "application/octet-stream";
                req.ContentLength = body.Length;
                req.SendChunked = chunkedTransfer;
                using (var rs = req.GetRequestStream())
                    for (int off = 0; off < body.Length; off += 65536)
                    {
                        int n = Math.Min(65536, body.Length - off);
                        rs.Write(body, off, n);
                        Interlocked.Add(ref uploaded, n);
                        uploadHandler.progressValue = (float)(off + n) / body.Length;
                    }
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response is HttpWebResponse r && !aborted && !timedOut) { resp = r; }
            using (resp)
            {
                var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string k in resp.Headers.AllKeys) hs[k] = resp.Headers[k];
                lock (gate) { responseHeaders = hs; responseCode = (long)resp.StatusCode; }
                long len = resp.ContentLength;
                if (len >= 0 && string.IsNullOrEmpty(resp.ContentEncoding)) { Interlocked.Exchange(ref contentLength, len); downloadHandler?.ContentLength((ulong)len); }
                if (req.Method != kHttpVerbHEAD)
                    using (var s = resp.GetResponseStream()) Pump(s);
            }
        }

        void Pump(Stream s)
        {
            var buf = new byte[65536];
            int n;
            while ((n = s.Read(buf, 0, buf.Length)) > 0)
            {
                if (aborted) throw new FailedException(Result.ConnectionError, "Request aborted");
                if (timedOut) throw new FailedException(Result.ConnectionError, "Request timeout");
                if (downloadHandler != null && !downloadHandler.Receive(buf, n))
                    throw new FailedException(Result.DataProcessingError, downloadHandler.error ?? "Data Processing Error, see Download Handler error");
                Interlocked.Add(ref received, n);
                operation.Report(downloadProgress);
            }
        }

        static void SetHeader(HttpWebRequest r, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type": r.ContentType = value; break;
                case "user-agent": r.UserAgent = value; break;
                case "accept": r.Accept = value; break;
                case "referer": r.Referer = value; break;
                case "host": r.Host = value; break;
                case "expect": r.ServicePoint.Expect100Continue = value.IndexOf("100", StringComparison.Ordinal) >= 0; break;
                case "connection": r.KeepAlive = !value.Equals("close", StringComparison.OrdinalIgnoreCase); break;
                case "if-modified-since": r.IfModifiedSince = DateTime.Parse(value); break;
                case "content-length": case "transfer-encoding": case "date": break;
                case "range":
                    var m = System.Text.RegularExpressions.Regex.Match(value, @"^\s*bytes\s*=\s*(\d*)-(\d*)\s*$");
                    if (!m.Success) break;
                    if (m.Groups[1].Length == 0) r.AddRange(-long.Parse(m.Groups[2].Value));
                    else if (m.Groups[2].Length == 0) r.AddRange(long.Parse(m.Groups[1].Value));
                    else r.AddRange(long.Parse(m.Groups[1].Value), long.Parse(m.Groups[2].Value));
                    break;
                default: r.Headers[name] = value; break;
            }
        }

        static string ReasonPhrase(int code)
        {
            if (Enum.IsDefined(typeof(HttpStatusCode), code))
                return System.Text.RegularExpressions.Regex.Replace(((HttpStatusCode)code).ToString(), "(?<=[a-z])(?=[A-Z])", " ");
            return "Unknown Error";
        }

        sealed class FailedException : Exception
        {
            public readonly Result result;
            public FailedException(Result r, string message) : base(message) { result = r; }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
