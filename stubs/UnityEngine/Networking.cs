// Stand-in for UnityEngine.Networking (UnityWebRequest, handlers) and WWWForm: real HTTP done synchronously when sent, ~2 s timeout (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data)> m_fields = new List<(string, byte[])>();
        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => m_fields.Add((fieldName, e.GetBytes(value ?? "")));
        public byte[] data => Encoding.ASCII.GetBytes(string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_data;
        public string text => m_data == null ? null : Encoding.UTF8.GetString(m_data);
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;
        public byte[] data => m_data;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { m_data = data; } }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>Longest a request may take (the stand-in completes requests when sent).</summary>
        public static float MaxSeconds = 2f;

        UnityWebRequestAsyncOperation m_op;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null) { r.uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" }; }
            return r;
        }

        /// <summary>Performs the request now (synchronously) and returns a finished operation.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_op != null) return m_op;
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            Perform();
            m_op.Complete();
            return m_op;
        }

        void Perform()
        {
            // A timeout of 0, which Unity treats as no limit, gets MaxSeconds here, and any larger
            // timeout is cut to MaxSeconds, so slow servers fail with "Request timeout" where
            // Unity would keep waiting.
            float secs = timeout > 0 ? Math.Min(timeout, MaxSeconds) : MaxSeconds;
            try
            {
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(secs));
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.data != null)
                {
                    req.Content = new ByteArrayContent(uploadHandler.data);
                    var ct = uploadHandler.contentType ?? "application/octet-stream";
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                using var resp = s_client.Send(req, HttpCompletionOption.ResponseContentRead, cts.Token);
                responseCode = (long)resp.StatusCode;
                using var ms = new MemoryStream();
                resp.Content.ReadAsStream(cts.Token).CopyTo(ms);
                if (downloadHandler != null) downloadHandler.m_data = ms.ToArray();
                if (responseCode >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}"; }
                else result = Result.Success;
            }
            catch (OperationCanceledException) { result = Result.ConnectionError; error = "Request timeout"; responseCode = 0; }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is InvalidOperationException || e is UriFormatException || e is ArgumentException || e is NotSupportedException)
            {
                result = Result.ConnectionError; responseCode = 0;
                error = e is UriFormatException || e is InvalidOperationException || e is NotSupportedException ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
        }

        public void Dispose() { }
    }
}
