// Stands in for UnityEngine.Networking's download/upload/certificate handlers and UnityEngine.WWWForm:
// the bytes a UnityWebRequest receives go to memory (Buffer, Texture) or to a file (File).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal UnityWebRequest owner;
        volatile bool finished;
        public bool isDone => finished;
        public string error { get; protected set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => null;
        protected virtual string GetText()
        {
            byte[] d = GetData();
            return d == null ? null : GetTextEncoder().GetString(d);
        }
        // The charset of the response's Content-Type, else UTF-8.
        protected Encoding GetTextEncoder()
        {
            string ct = owner?.GetResponseHeader("Content-Type");
            var m = ct == null ? null : Regex.Match(ct, @"charset\s*=\s*""?([^"";\s]+)", RegexOptions.IgnoreCase);
            if (m != null && m.Success) try { return Encoding.GetEncoding(m.Groups[1].Value); } catch (ArgumentException) { }
            return Encoding.UTF8;
        }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() => 0f;
        public virtual void Dispose() { }

        internal bool Receive(byte[] d, int n) => ReceiveData(d, n);
        internal void ContentLength(ulong n) => ReceiveContentLengthHeader(n);
        internal void Finish() { try { CompleteContent(); } finally { finished = true; } }

        // As Unity: content can be taken only from a finished request without a network error.
        internal static T GetCheckedDownloader<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new ArgumentNullException("www");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.isNetworkError) throw new InvalidOperationException(www.error);
            return (T)www.downloadHandler;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        protected override bool ReceiveData(byte[] d, int n) { lock (buffer) buffer.Write(d, 0, n); return true; }
        protected override byte[] GetData() { lock (buffer) return buffer.ToArray(); }
        public static string GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerBuffer>(www).text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream file;
        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path) : this(path, false) { }
        public DownloadHandlerFile(string path, bool append)
        {
            this.path = Path.GetFullPath(path);
            string dir = Path.GetDirectoryName(this.path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            file = new FileStream(this.path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
        }
        protected override bool ReceiveData(byte[] d, int n)
        {
            lock (path)
            {
                if (file == null) { error = "File is closed: " + path; return false; }
                file.Write(d, 0, n);
                return true;
            }
        }
        protected override void CompleteContent() { Close(); RemoveIfAborted(); }
        void Close() { lock (path) { file?.Dispose(); file = null; } }
        void RemoveIfAborted() { if (removeFileOnAbort && owner != null && owner.wasAborted) try { File.Delete(path); } catch (IOException) { } }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
        public override void Dispose() { Close(); RemoveIfAborted(); }
    }

    // Keeps the bytes; the texture is decoded (Texture2D.LoadImage) on first access, on the caller's thread.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        readonly bool readable;
        Texture2D tex;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        protected override bool ReceiveData(byte[] d, int n) { lock (buffer) buffer.Write(d, 0, n); return true; }
        protected override byte[] GetData() { lock (buffer) return buffer.ToArray(); }
        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(GetData(), !readable);
                }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerTexture>(www).texture;
    }

    public class UploadHandler : IDisposable
    {
        internal volatile float progressValue;
        public byte[] data => GetData();
        public string contentType { get; set; }
        public float progress => progressValue;
        protected virtual byte[] GetData() => null;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        readonly byte[] bytes;
        public UploadHandlerRaw(byte[] data) { bytes = data; }
        protected override byte[] GetData() => bytes;
    }

    public class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] d) => ValidateCertificate(d);
        public virtual void Dispose() { }
    }
}

namespace UnityEngine
{
    // Form fields: url-encoded when text only, multipart/form-data once binary data is added.
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string type)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----UnityWWWForm" + Guid.NewGuid().ToString("N").Substring(0, 24);
        bool multipart;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) =>
            fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"" + e.WebName + "\""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!multipart)
                {
                    for (int i = 0; i < fields.Count; i++)
                    {
                        if (i > 0) W("&");
                        W(Networking.UnityWebRequest.EscapeURL(fields[i].name) + "=");
                        foreach (byte c in fields[i].data)
                            W(char.IsLetterOrDigit((char)c) && c < 128 || "-_.*".IndexOf((char)c) >= 0 ? ((char)c).ToString() : c == ' ' ? "+" : "%" + c.ToString("x2"));
                    }
                    return ms.ToArray();
                }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Type: " + f.type + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"");
                    if (f.fileName != null) W("; filename=\"" + f.fileName + "\"");
                    W("\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--");
                return ms.ToArray();
            }
        }
    }
}
