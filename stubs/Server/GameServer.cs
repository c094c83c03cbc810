// Stands in for the game's servers: one in-memory HTTP server on 127.0.0.1 answering the hosts in HostNames.
// POST /prod/leaderboard and /prod/awards take {"action":A,"payload":P} and answer {"errorType":"SUCCESS"|"INVALID_ACTION"|
// "INVALID_REQUEST","errorMessage":"","payload":R}:
//   getleaderboards P {userId,shard,country} -> R {leaderboards:[LB]}: cohort (league), region (division = country) and shard
//     (global) boards of the current and the previous season; LB {shard,leaderboardType,division,ownRecord,expiration,
//     prizesAwarded,prizes:[{cash,premium}] places 1-3,periodId,entries:[{score,isOwnEntry,country,metadata}] best first, top 50}
//   postscores P {scores:[{epochTime,userId,shard,country,tier,racesRun,score,metadata}]} -> R as above for the first score's
//     player; each score adds to the player's season total (a league is up to 50 players of the tier they joined with)
//   getpendingawards P {userId} -> R {awards:[{type,id,awards:{cash,premium},metadata}]}; awards with no userId go to the
//     first player who asks. claimawards P {userId,awardIds:[id]} -> R {}: those awards are claimed.
//   A finished season gives places 1-3 (ties share a place) of every board an award of type "leaderboard",
//   metadata {periodId,type,place}.
// POST /devices (header x-api-key) {tpdid,install_key,...} -> {tpdid,test_device,message}
// POST /receipts (header x-api-key) {transaction,receipt,platform,game} -> {"error":false}, kept in Receipts
// GET /channel?api_key=K&uid=U&channel_id=N -> the channel's data (43: the game's dynamic data, 21: the SDK demo)
// StartForPlayer settings: GAME_SERVER_CHANNELS "43=file,21=file", GAME_SERVER_AWARDS a JSON list of awards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class GameServer : IDisposable
    {
        public static readonly string[] HostNames = { "webservices-api.example", "collector.example", "photofinish.omniata.example" };
        public const long SeasonStart = 1704067200;
        public const int LeagueSize = 50;
        public long PeriodSeconds = 7 * 86400;
        public Func<long> Now = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        public readonly Dictionary<int, string> Channels = new Dictionary<int, string>();
        public readonly List<JObject> Receipts = new List<JObject>(), Devices = new List<JObject>();
        public readonly HashSet<string> TestDevices = new HashSet<string>();
        public readonly List<Award> Awards = new List<Award>();
        readonly Dictionary<long, List<Score>> seasons = new Dictionary<long, List<Score>>();
        readonly HttpListener listener = new HttpListener();
        long? finished;

        public int Port { get; private set; }
        public string Hosts { get { return string.Join(",", HostNames.Select(h => h + "=127.0.0.1:" + Port)); } }

        public class Score { public string userId, country, metadata; public long shard, tier, racesRun, score; public int league; }
        public class Award { public string userId, type, id, metadata; public Dictionary<string, long> awards; public bool claimed; }

        public static GameServer Start(int port = 0)
        {
            if (port == 0)
            {
                var t = new TcpListener(IPAddress.Loopback, 0);
                t.Start();
                port = ((IPEndPoint)t.LocalEndpoint).Port;
                t.Stop();
            }
            var s = new GameServer { Port = port };
            s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            s.listener.Start();
            new Thread(s.Loop) { IsBackground = true }.Start();
            return s;
        }

        // The player's --server: channel 43 from the game's data file unless set, and GAME_HOSTS pointed here.
        public static GameServer StartForPlayer(string dynamicDataFile)
        {
            var s = Start();
            s.Channels[43] = File.ReadAllText(dynamicDataFile);
            s.Channels[21] = "{\"content\":[{\"demo\":{\"message\":\"hello from channel 21\"}}]}";
            foreach (var pair in (Environment.GetEnvironmentVariable("GAME_SERVER_CHANNELS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                s.Channels[int.Parse(pair.Split('=')[0])] = File.ReadAllText(pair.Substring(pair.IndexOf('=') + 1));
            foreach (var a in JsonConvert.DeserializeObject<List<Award>>(Environment.GetEnvironmentVariable("GAME_SERVER_AWARDS") ?? "[]")) s.AddAward(a);
            Environment.SetEnvironmentVariable("GAME_HOSTS", s.Hosts);
            Console.Error.WriteLine("Game server on 127.0.0.1:" + s.Port);
            return s;
        }

        public Award AddAward(Award a)
        {
            lock (this)
            {
                a.id = "award" + (Awards.Count + 1);
                Awards.Add(a);
            }
            return a;
        }

        public long Season() { return (Now() - SeasonStart) / PeriodSeconds + 1; }

        public List<Score> Scores(long season)
        {
            List<Score> list;
            if (!seasons.TryGetValue(season, out list)) seasons[season] = list = new List<Score>();
            return list;
        }

        public void Dispose() { listener.Close(); }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch { return; }
                try { Handle(c); }
                catch (Exception e) { Reply(c, 400, new JObject { ["error"] = e.Message }.ToString()); }
            }
        }

        void Handle(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath, body = new StreamReader(c.Request.InputStream).ReadToEnd();
            lock (this)
            {
                GivePrizes();
                if (path == "/channel")
                {
                    string data;
                    int id;
                    var q = c.Request.QueryString;
                    if (!string.IsNullOrEmpty(q["api_key"]) && int.TryParse(q["channel_id"], out id) && Channels.TryGetValue(id, out data)) Reply(c, 200, data);
                    else Reply(c, 404, "{}");
                }
                else if (path == "/devices" || path == "/receipts")
                {
                    if (string.IsNullOrEmpty(c.Request.Headers["x-api-key"])) { Reply(c, 403, "{\"error\":\"no api key\"}"); return; }
                    var o = JObject.Parse(body);
                    (path == "/devices" ? Devices : Receipts).Add(o);
                    Reply(c, 200, path == "/receipts" ? "{\"error\":false}" : new JObject
                    {
                        ["tpdid"] = string.IsNullOrEmpty((string)o["tpdid"]) ? Guid.NewGuid().ToString("N") : (string)o["tpdid"],
                        ["test_device"] = TestDevices.Contains((string)o["install_key"] ?? ""), ["message"] = "registered"
                    }.ToString());
                }
                else if (path == "/prod/leaderboard" || path == "/prod/awards")
                {
                    var req = JObject.Parse(body);
                    string err = "SUCCESS", msg = "";
                    JObject result = null;
                    try
                    {
                        result = Service(path.Substring(6) + "/" + (string)req["action"], (JObject)req["payload"]);
                        if (result == null) { err = "INVALID_ACTION"; msg = (string)req["action"]; }
                    }
                    catch (Exception e) { err = "INVALID_REQUEST"; msg = e.Message; }
                    Reply(c, 200, new JObject { ["errorType"] = err, ["errorMessage"] = msg, ["payload"] = result ?? new JObject() }.ToString());
                }
                else Reply(c, 404, "{}");
            }
        }

        JObject Service(string action, JObject p)
        {
            string user = (string)p["userId"];
            switch (action)
            {
                case "leaderboard/getleaderboards":
                    return Boards(user ?? throw new ArgumentException("userId"), (long)p["shard"], (string)p["country"]);
                case "leaderboard/postscores":
                    var scores = (JArray)p["scores"];
                    foreach (var u in scores) Post(u);
                    return Boards((string)scores[0]["userId"], (long)scores[0]["shard"], (string)scores[0]["country"]);
                case "awards/getpendingawards":
                    foreach (var a in Awards) if (a.userId == null) a.userId = user;
                    return new JObject { ["awards"] = JArray.FromObject(Awards.Where(a => a.userId == user && !a.claimed).Select(a => new { a.type, a.id, a.awards, a.metadata })) };
                case "awards/claimawards":
                    var ids = p["awardIds"].Select(t => (string)t).ToList();
                    foreach (var a in Awards) if (a.userId == user && ids.Contains(a.id)) a.claimed = true;
                    return new JObject();
            }
            return null;
        }

        void Post(JToken u)
        {
            var list = Scores(Season());
            string user = (string)u["userId"] ?? throw new ArgumentException("userId");
            long shard = (long)u["shard"], tier = (long)u["tier"];
            var s = list.FirstOrDefault(x => x.userId == user && x.shard == shard);
            if (s == null)
            {
                s = new Score { userId = user, shard = shard, tier = tier, league = list.Count(x => x.shard == shard && x.tier == tier) / LeagueSize };
                list.Add(s);
            }
            s.country = (string)u["country"];
            s.metadata = (string)u["metadata"];
            s.racesRun = (long)u["racesRun"];
            s.score += (long)u["score"];
        }

        JObject Boards(string user, long shard, string country)
        {
            var boards = new JArray();
            for (long season = Season() - 1; season <= Season(); season++)
            {
                var all = Scores(season).Where(x => x.shard == shard).ToList();
                var me = all.FirstOrDefault(x => x.userId == user);
                boards.Add(Board(season, shard, "cohort", me == null ? null : "tier" + me.tier + "-" + me.league,
                    all.Where(x => me != null && x.tier == me.tier && x.league == me.league), user));
                boards.Add(Board(season, shard, "region", country, all.Where(x => x.country == country), user));
                boards.Add(Board(season, shard, "shard", null, all, user));
            }
            return new JObject { ["leaderboards"] = boards };
        }

        JObject Board(long season, long shard, string type, string division, IEnumerable<Score> members, string user)
        {
            var sorted = members.OrderByDescending(x => x.score).ToList();
            Func<Score, JObject> entry = x => new JObject { ["score"] = x.score, ["isOwnEntry"] = x.userId == user, ["country"] = x.country, ["metadata"] = x.metadata };
            var own = sorted.FirstOrDefault(x => x.userId == user);
            return new JObject
            {
                ["shard"] = shard, ["leaderboardType"] = type, ["division"] = division, ["ownRecord"] = own == null ? null : entry(own),
                ["expiration"] = SeasonStart + season * PeriodSeconds, ["prizesAwarded"] = season < finished,
                ["prizes"] = new JArray(Enumerable.Range(1, 3).Select(place => JObject.FromObject(Prize(type, place)))),
                ["periodId"] = season, ["entries"] = new JArray(sorted.Take(50).Select(entry))
            };
        }

        public static Dictionary<string, long> Prize(string type, int place)
        {
            long factor = type == "shard" ? 4 : type == "region" ? 2 : 1;
            return new Dictionary<string, long> { { "cash", factor * new long[] { 5000, 2500, 1000 }[place - 1] }, { "premium", factor * (7 - 2 * place) } };
        }

        // Seasons that ended since the last request give their prizes, once.
        void GivePrizes()
        {
            if (finished == null) finished = Season();
            for (; finished < Season(); finished++)
            {
                var all = Scores(finished.Value);
                var boards = all.GroupBy(x => x.shard).Select(g => Tuple.Create("shard", (IEnumerable<Score>)g))
                    .Concat(all.GroupBy(x => x.shard + " " + x.country).Select(g => Tuple.Create("region", (IEnumerable<Score>)g)))
                    .Concat(all.GroupBy(x => x.shard + " " + x.tier + " " + x.league).Select(g => Tuple.Create("cohort", (IEnumerable<Score>)g)));
                foreach (var b in boards)
                {
                    int place = 0;
                    long last = long.MaxValue;
                    foreach (var s in b.Item2.OrderByDescending(x => x.score))
                    {
                        if (s.score < last) place++;
                        last = s.score;
                        if (place > 3) break;
                        AddAward(new Award { userId = s.userId, type = "leaderboard", awards = Prize(b.Item1, place),
                            metadata = JsonConvert.SerializeObject(new { periodId = finished.Value, type = b.Item1, place }) });
                    }
                }
            }
        }

        static void Reply(HttpListenerContext c, int code, string body)
        {
            var b = Encoding.UTF8.GetBytes(body);
            c.Response.StatusCode = code;
            c.Response.ContentType = "application/json";
            c.Response.ContentLength64 = b.Length;
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }
    }
}
