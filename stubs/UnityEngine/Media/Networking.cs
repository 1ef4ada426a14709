// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP GET through HttpClient (engine not rebuilt; see README "Stand-ins").
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Done once the request finished; a coroutine can yield it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get => request.isDone; protected set { } }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        /// <summary>
        /// Requests give up after 30 seconds here; Unity's UnityWebRequest.timeout defaults to 0,
        /// which means no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        volatile bool done;
        public bool isDone => done;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>Starts the request on a worker; isDone turns true when the answer (or the failure) is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this a second time starts another request here; Unity refuses a second send
            // of the same request.
            Task.Run(async () =>
            {
                try
                {
                    using var response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url));
                    var body = await response.Content.ReadAsByteArrayAsync();
                    responseCode = (long)response.StatusCode;
                    if (downloadHandler != null) downloadHandler.data = body;
                    if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                    else result = Result.Success;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
                }
                done = true;
            });
            return new UnityWebRequestAsyncOperation { request = this };
        }

        public void Dispose() => downloadHandler?.Dispose();
    }
}
