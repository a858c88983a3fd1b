// Stand-in for Unity's UnityEngine.Networking web requests (stubs/Unity): reads file:// and absolute paths from disk, http(s) with HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Http = new();

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        internal UnityWebRequest(string url, DownloadHandler downloadHandler) { this.url = url; this.downloadHandler = downloadHandler; }

        // The Task of the returned operation ends (never faulted) when result is set; continuations come back to the caller's context.
        public UnityWebRequestAsyncOperation SendWebRequest() => new(this, Run());

        async Task Run()
        {
            try
            {
                byte[] data;
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    using var response = await s_Http.GetAsync(uri);
                    responseCode = (long)response.StatusCode;
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) { Fail(Result.ProtocolError, $"HTTP/1.1 {responseCode} {response.ReasonPhrase}"); return; }
                }
                else
                {
                    var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                    if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
                    if (!File.Exists(path)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
                    data = await File.ReadAllBytesAsync(path);
                    responseCode = 200;
                }
                downloadHandler.data = data;
                result = Result.Success;
            }
            catch (Exception e) { Fail(Result.ConnectionError, e.Message); }
        }

        void Fail(Result r, string message) { error = message; result = r; }

        /// <summary>
        /// Does nothing, while Unity's Dispose frees the request's native resources, so a request
        /// used after Dispose keeps working here but not in Unity.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task task) { webRequest = request; Task = task; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;
        public Texture2D texture { get { if (_texture is null) { _texture = new Texture2D(2, 2); _texture.LoadImage(data); } return _texture; } }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.result != UnityWebRequest.Result.Success) throw new InvalidOperationException("Cannot get content from an unsuccessful request: " + www.error);
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new(uri, new DownloadHandlerTexture());
    }
}
