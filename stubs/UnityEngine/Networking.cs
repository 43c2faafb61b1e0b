// Stand-in for Unity's web requests (UnityEngine.Networking): a real request made with HttpClient;
// a downloaded texture is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A coroutine yielding it resumes when isDone.</summary>
    public abstract class AsyncOperation
    {
        public abstract bool isDone { get; }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;
        public Texture2D texture => data == null ? null : _texture ??= Texture2D.Placeholder("download");
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => done;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        async Task Send()
        {
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) msg.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var resp = await http.SendAsync(msg);
                responseCode = (long)resp.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                var body = await resp.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = body;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        /// <summary>
        /// Dispose here only drops the two handlers, so a request still in flight keeps running and
        /// its body is thrown away; Unity's Dispose aborts the request and frees its native
        /// resources.
        /// </summary>
        public void Dispose() { uploadHandler = null; downloadHandler = null; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only the namespace is used.</summary>
    internal static class SceneManager { }
}
