// Stand-in for the BestHTTP client (HTTPRequest, HTTPResponse, states, AuthenticationTypes): requests go
// out through System.Net.Http (host-mapped by HostMap) and the callback runs on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
    /// <summary>
    /// Only GET and POST exist in this stub. Real BestHTTP also has Head, Put, Delete and Patch.
    /// </summary>
    public enum HTTPMethods { Get, Post }
    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        /// <summary>
        /// Real BestHTTP also counts 304 Not Modified as a success. Here only 2xx codes do.
        /// </summary>
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public sealed class HTTPRequest
    {
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = uri; MethodType = method; Callback = callback; Timeout = TimeSpan.FromSeconds(60);
        }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public HTTPRequest Send()
        {
            var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null) msg.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            State = HTTPRequestStates.Processing; Exception = null; Response = null;
            HTTPManager.Fetch(msg, Timeout, (status, body, error, timedOut) =>
            {
                if (error == null) { State = HTTPRequestStates.Finished; Response = new HTTPResponse { StatusCode = status, Data = body }; }
                else { State = timedOut ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error; Exception = timedOut ? null : error; }
                if (Callback != null) Callback(this, Response);
            });
            return this;
        }
    }
}

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Real BestHTTP also defines Basic and Digest. Only Unknown exists in this stub.
    /// </summary>
    public enum AuthenticationTypes { Unknown }
}
