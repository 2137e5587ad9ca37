// Stands in for UnityEngine.Networking: UnityWebRequest doing real HTTP through HttpClient on a background
// task (and file:// reads from disk), with raw upload, buffer download and texture download handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        byte[] bytes;
        internal virtual void Receive(byte[] b) { bytes = b; }
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        /// <summary>A blank texture of the downloaded image's size (1x1 when the size cannot be read).</summary>
        public Texture2D texture => data == null ? null : tex ??= Texture2D.FromBytes(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => done;
        /// <summary>Null on success; a message for a failed connection or an HTTP status of 400 and up.</summary>
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        /// <summary>Lets go of the downloaded bytes; a texture already made from them stays.</summary>
        public void Dispose() { downloadHandler?.Receive(null); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A file:// read is done here and now (the waiting coroutine goes on at the next frame), so it
            // does not hang on the wall clock as a network request does.
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) Run().Wait();
            else Task.Run(Run);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Run()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = new Uri(url).LocalPath;
                    if (File.Exists(path)) { downloadHandler?.Receive(File.ReadAllBytes(path)); responseCode = 200; }
                    else { responseCode = 0; error = "Cannot open file: " + path; }
                    return;
                }
                using var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
                if (uploadHandler?.data != null) req.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await http.SendAsync(req).ConfigureAwait(false);
                byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                responseCode = (long)resp.StatusCode;
                downloadHandler?.Receive(body);
                if (responseCode >= 400) error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}";
            }
            catch (Exception e)
            {
                responseCode = 0;
                error = e.Message;
            }
            finally { done = true; }
        }
    }
}
