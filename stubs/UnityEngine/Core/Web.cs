// Stand-in for the Unity engine (UnityEngine.WWW and UnityEngine.Networking): file:// URLs are read at once; http(s)
// goes through HttpClient in the background and completes at the start of a later frame. The host part of an http
// URL can be mapped to another host:port (GAME_HOST_MAP or UnityHost.MapHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Web
    {
        static readonly HttpClient client = new HttpClient();
        internal static readonly Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        static Web()
        {
            string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
            if (string.IsNullOrEmpty(map)) return;
            foreach (string entry in map.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0) hosts[entry.Substring(0, eq)] = entry.Substring(eq + 1);
            }
        }

        internal static string Map(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !hosts.TryGetValue(uri.Authority, out string to) && !hosts.TryGetValue(uri.Host, out to)) return url;
            var b = new UriBuilder(uri);
            int colon = to.LastIndexOf(':');
            b.Host = colon > 0 ? to.Substring(0, colon) : to;
            if (colon > 0) b.Port = int.Parse(to.Substring(colon + 1));
            return b.Uri.AbsoluteUri;
        }

        // The response body (also on an HTTP error status) and an error text, null on success.
        internal static Task<(byte[] data, string error)> Fetch(string url, string method, byte[] body)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { return Task.FromResult((File.ReadAllBytes(new Uri(url).LocalPath), (string)null)); }
                catch (Exception e) { return Task.FromResult((new byte[0], e.Message)); }
            }
            return Http(Map(url), method, body);
        }

        static async Task<(byte[], string)> Http(string url, string method, byte[] body)
        {
            try
            {
                var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    req.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using HttpResponseMessage res = await client.SendAsync(req).ConfigureAwait(false);
                byte[] data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (data, res.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)res.StatusCode} {res.ReasonPhrase}");
            }
            catch (Exception e) { return (new byte[0], e.Message); }
        }

        // Calls done on the main thread at the start of the first frame after the task has finished.
        internal static void Complete(Task<(byte[] data, string error)> task, Action<byte[], string> done)
        {
            Engine.pollers.Add(() =>
            {
                if (!task.IsCompleted) return false;
                done(task.Result.data, task.Result.error);
                return true;
            });
        }
    }

    public class WWW : CustomYieldInstruction
    {
        byte[] _bytes = new byte[0];
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes => _bytes;
        public string text => Encoding.UTF8.GetString(_bytes);
        public override bool keepWaiting => !isDone;

        public WWW(string url) : this(url, null) { }

        // With post data the request is a POST.
        public WWW(string url, byte[] postData)
        {
            var task = Web.Fetch(url, postData == null ? "GET" : "POST", postData);
            if (task.IsCompleted && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) Done(task.Result.data, task.Result.error);
            else Web.Complete(task, Done);
        }

        void Done(byte[] data, string err)
        {
            _bytes = data;
            error = err;
            isDone = true;
        }
    }
}

namespace UnityEngine.Networking
{
    public abstract class UploadHandler { }

    public class DownloadHandler
    {
        byte[] _data;
        public byte[] data => _data;
        public string text => _data == null ? null : Encoding.UTF8.GetString(_data);
        internal virtual void Receive(byte[] received) => _data = received;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] received)
        {
            base.Receive(received);
            var t = new Texture2D(2, 2);
            // Only PNG data yields a texture here, because this stub's LoadImage refuses other
            // formats; Unity's DownloadHandlerTexture also decodes JPG.
            texture = t.LoadImage(received) ? t : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        readonly string url, method;
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        /// <summary>
        /// The upload handler is not kept and SendWebRequest always sends no body, whereas Unity
        /// sends the upload handler's data.
        /// </summary>
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
        }

        // A network or HTTP error still hands the received body to the download handler.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Web.Complete(Web.Fetch(url, method, null), (data, err) =>
            {
                downloadHandler?.Receive(data);
                error = err;
                op.Complete();
            });
            return op;
        }
    }
}
