// Stand-in for the Facebook Unity SDK (Facebook.Unity): init works; login signs in one local profile from
// settings (GAME_FB_ID, GAME_FB_FIRST, GAME_FB_LAST, GAME_FB_EMAIL; GAME_FB_FRIENDS = "id:Name,..."), or
// gives an error result when GAME_FB_REFUSE=1. The Graph calls me, me/friends and me/photos answer from that
// profile; app requests and photo posts are logged and kept in FB.AppRequests / FB.Posts. Results arrive
// on the main thread one frame later, as the real SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST }
    public enum OGActionType { }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }

        public static Result Ok(object body)
        {
            string raw = MiniJSON.Json.Serialize(body);
            return new Result { RawResult = raw, ResultDictionary = MiniJSON.Json.Deserialize(raw) as Dictionary<string, object> };
        }
        public static Result Fail(string error) { return new Result { Error = error, RawResult = MiniJSON.Json.Serialize(new { error = new { message = error } }) }; }
        public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        /// Requests and posts sent so far (each a field map), newest last.
        public static readonly List<Dictionary<string, object>> AppRequests = new List<Dictionary<string, object>>();
        public static readonly List<Dictionary<string, object>> Posts = new List<Dictionary<string, object>>();

        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Any token counts as logged in here. The real SDK also requires the token not to have
        /// expired, and these tokens carry no expiry time.
        /// </summary>
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static void Reply<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            BestHTTP.HTTPManager.Enqueue(() => { if (callback != null) callback(result); });
        }

        /// <summary>
        /// This only marks the SDK initialised and queues onInitComplete. onHideUnity and
        /// authResponse are ignored, and no app id is read.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("[FB] initialised");
            BestHTTP.HTTPManager.Enqueue(() => { if (onInitComplete != null) onInitComplete(); });
        }

        public static void ActivateApp() { Debug.Log("[FB] app activated"); }

        /// <summary>
        /// Before Init this gives an error result, whereas the real SDK throws. A refusal is an
        /// Error here rather than a result with Cancelled set, and every requested permission is
        /// granted.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Result r;
            if (!IsInitialized) r = Result.Fail("FB.Init() has not been called");
            else if (Env("GAME_FB_REFUSE", "") == "1") r = Result.Fail("Login refused by the user");
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = Env("GAME_FB_ID", "10000000000001"), TokenString = Guid.NewGuid().ToString("N") };
                r = Result.Ok(new Dictionary<string, object> { { "user_id", AccessToken.CurrentAccessToken.UserId }, { "access_token", AccessToken.CurrentAccessToken.TokenString }, { "granted_permissions", permissions == null ? new string[0] : permissions.ToArray() } });
            }
            Debug.Log("[FB] login " + (r.Error == null ? "as " + AccessToken.CurrentAccessToken.UserId : "failed: " + r.Error));
            Reply(callback, r);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; Debug.Log("[FB] logged out"); }

        static List<Dictionary<string, object>> Friends()
        {
            return Env("GAME_FB_FRIENDS", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f =>
            {
                string[] p = f.Split(new[] { ':' }, 2);
                return new Dictionary<string, object> { { "id", p[0].Trim() }, { "name", p[p.Length - 1].Trim() } };
            }).ToList();
        }

        /// <summary>
        /// No request reaches the Graph API. Only me (or the signed-in id) with its fields filter,
        /// me/friends and a POST to photos are answered, and any other path gives an error result.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
        {
            string path = query.TrimStart('/'), args = "";
            int q = path.IndexOf('?');
            if (q >= 0) { args = path.Substring(q + 1); path = path.Substring(0, q); }
            string[] parts = path.TrimEnd('/').Split('/');
            Result r;
            if (!IsLoggedIn) r = Result.Fail("An active access token must be used to query information about the current user.");
            else if (parts[0] != "me" && parts[0] != AccessToken.CurrentAccessToken.UserId) r = Result.Fail("Unsupported " + method + " request: " + path);
            else if (parts.Length == 1 && method == HttpMethod.GET)
            {
                string first = Env("GAME_FB_FIRST", "Local"), last = Env("GAME_FB_LAST", "Player");
                var profile = new Dictionary<string, object> { { "id", AccessToken.CurrentAccessToken.UserId }, { "first_name", first }, { "last_name", last }, { "name", first + " " + last }, { "email", Env("GAME_FB_EMAIL", "player@example.com") } };
                string fields = args.Split('&').Where(a => a.StartsWith("fields=")).Select(a => Uri.UnescapeDataString(a.Substring(7))).FirstOrDefault() ?? "id,name";
                var wanted = fields.Split(',').Select(f => f.Trim()).ToList();
                r = Result.Ok(profile.Where(p => wanted.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value));
            }
            else if (parts.Length == 2 && parts[1] == "friends" && method == HttpMethod.GET)
            {
                var friends = Friends();
                r = Result.Ok(new Dictionary<string, object> { { "data", friends }, { "summary", new Dictionary<string, object> { { "total_count", friends.Count } } } });
            }
            else if (parts.Length == 2 && parts[1] == "photos" && method == HttpMethod.POST)
            {
                string id = (Posts.Count + 1).ToString();
                var post = new Dictionary<string, object> { { "id", id } };
                if (formData != null)
                {
                    foreach (var f in formData.fields) post[f.Key] = f.Value;
                    foreach (var f in formData.files) post[f.field] = f.file + " (" + f.data.Length + " bytes)";
                }
                Posts.Add(post);
                Debug.Log("[FB] photo posted: " + string.Join(", ", post.Select(p => p.Key + "=" + p.Value)));
                r = Result.Ok(new Dictionary<string, object> { { "id", id }, { "post_id", AccessToken.CurrentAccessToken.UserId + "_" + id } });
            }
            else r = Result.Fail("Unsupported " + method + " request: " + path);
            Reply(callback, r);
        }

        /// <summary>
        /// No dialog is shown. The request goes at once to every listed friend not in excludeIds,
        /// up to maxRecipients, and actionType, objectId and filters are ignored.
        /// </summary>
        public static void AppRequest(string message, OGActionType? actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result r;
            if (!IsLoggedIn) r = Result.Fail("An active access token must be used to send app requests.");
            else
            {
                var exclude = excludeIds == null ? new List<string>() : excludeIds.ToList();
                var to = Friends().Select(f => (string)f["id"]).Where(id => !exclude.Contains(id)).Take(maxRecipients ?? int.MaxValue).ToList();
                if (to.Count == 0) r = Result.Cancel();
                else
                {
                    string request = (AppRequests.Count + 1).ToString();
                    AppRequests.Add(new Dictionary<string, object> { { "request", request }, { "message", message }, { "title", title }, { "data", data }, { "to", to } });
                    r = Result.Ok(new Dictionary<string, object> { { "request", request }, { "to", to } });
                }
            }
            Debug.Log("[FB] app request \"" + title + "\": \"" + message + "\" -> " + (r.Error ?? (r.Cancelled ? "nobody to invite" : r.RawResult)));
            Reply(callback, r);
        }

        /// <summary>
        /// App events and purchases are only written to the log and are not sent to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] app event " + logEvent + (valueToSum.HasValue ? " value=" + valueToSum : "") + Fields(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] purchase " + logPurchase + " " + currency + Fields(parameters));
        }

        static string Fields(Dictionary<string, object> d) { return d == null ? "" : string.Concat(d.Select(p => " " + p.Key + "=" + p.Value)); }
    }
}
