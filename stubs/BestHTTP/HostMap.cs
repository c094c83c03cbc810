// Stand-in plumbing shared by the HTTP stand-ins (BestHTTP, WWW, UnityWebRequest, Omniata channel):
// GAME_HOSTS ("host=127.0.0.1:port,host2=127.0.0.1:port2") sends requests for those hosts to the given
// address over plain http; HTTPManager.OnUpdate (registered as an engine frame hook) delivers SDK
// stand-in callbacks on the main thread, one frame after they are queued.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public static class HostMap
    {
        static string parsedFrom;
        static Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static Uri Map(Uri uri)
        {
            string env = Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "";
            lock (map)
            {
                if (env != parsedFrom)
                {
                    map.Clear();
                    foreach (string pair in env.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = pair.IndexOf('=');
                        if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                    }
                    parsedFrom = env;
                }
                string to;
                if (!map.TryGetValue(uri.Host, out to)) return uri;
                return new Uri("http://" + to + uri.PathAndQuery);
            }
        }
    }

    public static class HTTPManager
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        static HTTPManager() { UnityEngine.Engine.AddFrameHook(OnUpdate); }

        static int pending;

        /// Waits (up to 5 s) for the requests in flight, so what a run shows does not depend on machine speed, then runs the queued callbacks.
        public static void OnUpdate()
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref pending) == 0, 5000);
            Action a;
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out a); n--)
            {
                try { a(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }

        internal static void Enqueue(Action a) { queue.Enqueue(a); }

        /// Sends the request (host-mapped) and queues done(status, body, error, timedOut) for the main thread.
        internal static void Fetch(HttpRequestMessage req, TimeSpan timeout, Action<int, byte[], Exception, bool> done)
        {
            req.RequestUri = HostMap.Map(req.RequestUri);
            Interlocked.Increment(ref pending);
            Task.Run(async () =>
            {
                try {
                using (var cts = new CancellationTokenSource(timeout))
                {
                    try
                    {
                        using (HttpResponseMessage resp = await client.SendAsync(req, cts.Token))
                        {
                            int code = (int)resp.StatusCode;
                            byte[] body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                            Enqueue(() => done(code, body, null, false));
                        }
                    }
                    catch (OperationCanceledException e) { Enqueue(() => done(0, null, e, true)); }
                    catch (Exception e) { Enqueue(() => done(0, null, e, false)); }
                }
                } finally { Interlocked.Decrement(ref pending); }
            });
        }
    }
}
