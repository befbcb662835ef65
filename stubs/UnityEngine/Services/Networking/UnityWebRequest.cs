// Stand-in for UnityEngine.Networking.UnityWebRequest (engine HTTP client), doing real HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends one HTTP request on a background task through a shared HttpClient; the result is handed
    /// to the main thread (StandIn.Enqueue) and reported like the engine does: responseCode (0 without
    /// a reply), downloadHandler with the body, and error ("HTTP/1.1 401 Unauthorized",
    /// "Cannot connect to destination host", "Request timeout"). While a request is in flight each frame
    /// lasts at least its real duration (unscaled delta time), so frame time keeps pace with the network
    /// as in the engine.
    /// </summary>
    public class UnityWebRequest
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        private static readonly object Flight = new object();
        private static int inFlight;

        static UnityWebRequest()
        {
            StandIn.OnFrame += KeepPace;
        }

        private readonly string url;
        private readonly string method;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>Seconds before the request gives up; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get; private set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            headers.RemoveAll(header => string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler?.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            lock (Flight)
            {
                inFlight++;
            }
            int resets = StandIn.Resets;
            Task.Run(() => Send(message, operation, resets));
            return operation;
        }

        private static void KeepPace()
        {
            var until = DateTime.UtcNow.AddSeconds(Time.unscaledDeltaTime);
            lock (Flight)
            {
                for (TimeSpan left = until - DateTime.UtcNow; inFlight > 0 && left > TimeSpan.Zero; left = until - DateTime.UtcNow)
                {
                    Monitor.Wait(Flight, left);
                }
            }
        }

        private async Task Send(HttpRequestMessage message, UnityWebRequestAsyncOperation operation, int resets)
        {
            long code = 0;
            byte[] body = null;
            string failure = null;
            using (var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
            {
                try
                {
                    using (HttpResponseMessage response = await Client.SendAsync(message, cancel.Token))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        if (code < 200 || code > 299)
                        {
                            failure = $"HTTP/1.1 {code} {response.ReasonPhrase}";
                        }
                    }
                }
                catch (Exception exception)
                {
                    code = 0;
                    body = null;
                    failure = exception is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
                }
            }
            message.Dispose();
            StandIn.Enqueue(() =>
            {
                // A reply to a run that was reset since it was sent is dropped.
                if (resets != StandIn.Resets)
                {
                    return;
                }
                responseCode = code;
                error = failure;
                if (downloadHandler != null && body != null)
                {
                    downloadHandler.data = body;
                }
                isDone = true;
                operation.Finish();
            });
            // Counted out only once the result is queued, so no frame runs unpaced before it is handed on.
            lock (Flight)
            {
                inFlight--;
                Monitor.PulseAll(Flight);
            }
        }
    }
}
