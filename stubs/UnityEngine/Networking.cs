// Stand-in for the game engine, written from the calls that src/, example/ and tests/ make; it is not
// the engine's code. Web requests, done for real with HttpClient; the host completes them at frame end.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Every request here gives up after ten seconds, whereas Unity's UnityWebRequest.timeout
        /// defaults to 0, which means no time-out.
        /// </summary>
        private static readonly TimeSpan timeout = TimeSpan.FromSeconds(10);
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = timeout };
        private readonly HttpRequestMessage message;
        private Task<(Result, string, string)> sending;
        private UnityWebRequestAsyncOperation operation;

        private UnityWebRequest(HttpMethod method, string url)
        {
            message = new HttpRequestMessage(method, url);
        }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri);

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var request = new UnityWebRequest(HttpMethod.Post, uri);
            request.message.Content = new StringContent(postData, Encoding.UTF8, contentType);
            return request;
        }

        public void SetRequestHeader(string name, string value) => message.Headers.TryAddWithoutValidation(name, value);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            sending = Send();
            operation = new UnityWebRequestAsyncOperation();
            Host.requestsInFlight.Add(this);
            return operation;
        }

        private async Task<(Result, string, string)> Send()
        {
            try
            {
                using HttpResponseMessage response = await client.SendAsync(message);
                string text = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode
                    ? (Result.Success, text, null)
                    : (Result.ProtocolError, text, $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}");
            }
            catch (Exception e)
            {
                return (Result.ConnectionError, "", "Cannot connect to destination host: " + e.Message);
            }
        }

        /// <summary>Waits for the answer (the client's time-out bounds it) and marks the operation done.</summary>
        internal void Complete()
        {
            (result, downloadHandler.text, error) = sending.GetAwaiter().GetResult();
            operation.isDone = true;
        }

        public void Dispose() => message.Dispose();
    }

    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }
}
