// Stand-in for the Unity engine's UnityEngine.Networking: UnityWebRequest over real HTTP (one HttpClient),
// only to loopback or to a host that EngineHost.HostMap maps; file:// URLs read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result enum also has DataProcessingError, which this stub never reports.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }
        public string method { get; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 waits without limit.</summary>
        public int timeout { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        internal Task Completion => completion.Task;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>Sends on a worker thread; the outcome is published on the sending thread's SynchronizationContext.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            SynchronizationContext context = SynchronizationContext.Current;
            Task.Run(() => Send(operation, context));
            return operation;
        }

        async Task Send(UnityWebRequestAsyncOperation operation, SynchronizationContext context)
        {
            Result res = Result.ConnectionError;
            long code = 0;
            byte[] body = null;
            string err;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    body = File.ReadAllBytes(uri.LocalPath);
                    res = Result.Success;
                    err = null;
                }
                else if (!EngineHost.HostMap.TryGetValue(uri.Host, out string mapped) && !uri.IsLoopback)
                {
                    err = "Cannot resolve destination host";
                }
                else
                {
                    if (mapped != null) uri = new Uri("http://" + mapped + uri.PathAndQuery);
                    var message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(abort.Token))
                    {
                        if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                        using (HttpResponseMessage response = await Client.SendAsync(message, cancel.Token))
                        {
                            body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                            // The status code feeds only result and error here; Unity also exposes
                            // it on the request as responseCode.
                            code = (long)response.StatusCode;
                            res = code >= 400 ? Result.ProtocolError : Result.Success;
                            err = code >= 400 ? $"HTTP/1.1 {code} {response.ReasonPhrase}" : null;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                err = abort.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            SendOrPostCallback publish = _ =>
            {
                result = res;
                error = err;
                if (downloadHandler != null) downloadHandler.data = body;
                operation.isDone = true;
                completion.TrySetResult(true);
            };
            if (context != null) context.Post(publish, null);
            else publish(null);
        }

        /// <summary>Aborts a request still in flight.</summary>
        public void Dispose() => abort.Cancel();
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest) { this.webRequest = webRequest; }

        public UnityWebRequest webRequest { get; }
    }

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
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>The downloaded WAV as a clip whose length is read from its header.</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            byte[] wav = www.downloadHandler.data;
            return wav == null ? null : AudioClip.FromWav(Path.GetFileNameWithoutExtension(www.url), wav);
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audioType argument is ignored, and GetContent always parses the body as WAV, while
        /// Unity uses audioType to pick the decoder.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
    }
}
