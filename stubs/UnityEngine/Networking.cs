// Stand-in for Unity's web classes the game calls: WWW (downloads, EscapeURL), WWWForm, and
// UnityEngine.Experimental.Networking.UnityWebRequest (Get/Post/Send). Requests go out through
// System.Net.Http with BestHTTP.HostMap's GAME_HOSTS mapping; results land on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string field, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { files.Add((fieldName, contents, fileName, mimeType)); }

        public byte[] data
        {
            // Only the text fields are encoded. Files added with AddBinaryData never reach this
            // data, whereas Unity builds a multipart/form-data body when binary data is present.
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return !done; } }

        public Texture2D texture
        {
            get
            {
                // Only the width and height are read from a PNG or JPEG header, with no pixels
                // decoded, and any other data gives null. Unity decodes the image itself.
                if (!done || error != null || bytes == null) return null;
                var b = bytes;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    return new Texture2D(BE(b, 16, 4), BE(b, 20, 4));
                // JPEG: the size sits in the first start-of-frame segment (markers C0..CF, not C4/C8/CC).
                for (int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length && b[i] == 0xFF; i += 2 + BE(b, i + 2, 2))
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xCF && b[i + 1] != 0xC4 && b[i + 1] != 0xC8 && b[i + 1] != 0xCC)
                        return new Texture2D(BE(b, i + 7, 2), BE(b, i + 5, 2));
                return null;
            }
        }

        static int BE(byte[] b, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | b[at + i]; return v; }

        public WWW(string url)
        {
            this.url = url;
            BestHTTP.HTTPManager.Fetch(new HttpRequestMessage(HttpMethod.Get, url), TimeSpan.FromSeconds(60), (status, body, e, timedOut) =>
            {
                bytes = body;
                if (e != null) error = timedOut ? "Request timeout" : e.Message;
                else if (status >= 400) error = status + " " + (HttpStatusCode)status;
                done = true;
            });
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public void Dispose() { }
    }
}

namespace UnityEngine.Experimental.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data { get { return payload; } }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received); } }
        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        internal volatile bool done;
        public override bool keepWaiting { get { return !done; } }
    }

    public sealed class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, method = "GET", downloadHandler = new DownloadHandler() }; }

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest { url = uri, method = "POST", uploadHandler = new UploadHandlerRaw(form.data), downloadHandler = new DownloadHandler() };
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation Send()
        {
            var op = new UnityWebRequestAsyncOperation();
            var msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null && uploadHandler.data != null) msg.Content = new ByteArrayContent(uploadHandler.data);
            foreach (var h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            BestHTTP.HTTPManager.Fetch(msg, TimeSpan.FromSeconds(60), (status, body, e, timedOut) =>
            {
                responseCode = status;
                if (downloadHandler != null) downloadHandler.received = body;
                if (e != null) { isError = true; error = timedOut ? "Request timeout" : e.Message; }
                op.done = true;
            });
            return op;
        }

        public void Dispose() { }
    }
}
