/*
 * Fetches and posts leaderboard data through Service and converts the raw boards into the client's
 * own Leaderboard model. Callers receive two dictionaries keyed by LeaderboardType: boards for the
 * newest period and boards for the period just before it. GetLeaderboards and ReportScore both run
 * responses through fromRawLeaderboards and then callbackWithDictionaries. Both also refresh the
 * shared _localCache, which GetLeaderboards reuses for ten minutes unless forced. Each score
 * carries a Metadata object serialized to JSON, and fromRawEntry parses it back for every entry.
 */
using UnityEngine;
using Newtonsoft.Json;
using LorleZa.Leaderboard;

using System.Collections.Generic;

public class LeaderboardInterface
{
	/// <summary>
	/// Player profile and boat appearance, written as JSON by ReportScore and read back for every
	/// entry. Newtonsoft uses these field names as the JSON keys, so renaming a field changes both
	/// the keys written and the keys read.
	/// </summary>
	public class Metadata
	{
		public string nickName;
		public int tier;
		public string profilePicUrl;
		public string teamColor;
		public string teamTexture;
		public string shellColor;
		public string shellTexture;
		public string trimColor;
		public string trimTexture;
		public string oarColor;
		public string oarTexture;
	}

	/// <summary>
	/// Reward amounts for one podium place; a place or currency missing from the server data stays
	/// 0.
	/// </summary>
	public class Prize
	{
		public long premium = 0;
		public long cash = 0;
	}

	public class Leaderboard
	{
		/// <summary>
		/// Global comes from raw type "shard", Region from "region" and League from "cohort".
		/// </summary>
		public LeaderboardType type;
		/// <summary>
		/// Copied from the raw period id.
		/// </summary>
		public long season;
		public TTDateTime periodExpiration;
		public long ownScore = 0;
		/// <summary>
		/// True only for boards in the newest period seen in one response; boards one period older
		/// are kept with this false.
		/// </summary>
		public bool isForCurrentWeek = false;
		public bool prizesAwarded = false;
		/// <summary>
		/// Set only for Region boards, from the raw division.
		/// </summary>
		public string region = null;

		public List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
		public Prize firstPrize = new Prize();
		public Prize secondPrize = new Prize();
		public Prize thirdPrize = new Prize();
	}

	public class LeaderboardEntry
	{
		public int rank = 0;
		public long score = 0;
		public bool isOwnEntry = false;
		public string countryCode = null;

		public Metadata metadata = null;
	}

	public enum LeaderboardType
	{
		Global = 0,
		Region = 1,
		League = 2,
	}
    /// <summary>
    /// Shared by GetLeaderboards and ReportScore, and replaced only when a response yields at least
    /// one board.
    /// </summary>
    private static LeaderboardCached _localCache = null;
    /// <summary>
    /// Sent with every request and score; Global boards reporting a different shard are dropped.
    /// </summary>
    private static long _shard = 1;
	
    public class LeaderboardCached
    {
        public TTDateTime date;
        public List<Leaderboard> leaderboards;
		
        public LeaderboardCached(TTDateTime theDate, List<Leaderboard> theLeaderboards)
        {
            date = theDate;
            leaderboards = theLeaderboards;
        }
    };
	
	public static void GetLeaderboards(System.Action<Dictionary<LeaderboardType, Leaderboard>, Dictionary<LeaderboardType, Leaderboard>> cb, bool force = false)
	{
		// When the cache is under ten minutes old, cb runs synchronously inside this call;
		// otherwise it runs later from the response. force skips the cache read but the response
		// still refreshes it.
		if (!force && _localCache != null)
        {
			// Cache for 10 minutes
            if (_localCache.date.AddMinutes(10) > TTDateTime.Now)
            {				
                Logger.Info("Using local leaderboards", "orange");
				callbackWithDictionaries(_localCache.leaderboards, cb);
				return;
            }
        }
		
		// Only the success handler calls cb; null is passed as the failure handler.
		Service.GetLeaderboards(AWSManager.Instance.GetCognitoId(),
		                        _shard,
		                        TTNativeUtils.Instance.GetLocaleInfo().Region ?? string.Empty,
		                        (response) => {
                                    var leaderboards = fromRawLeaderboards(response.leaderboards);
									
                                    Logger.Info("Using live leaderboards", "orange");
									
				                    // An empty result leaves the older cache in place, but the
				                    // caller still receives empty dictionaries.
				                    if (leaderboards != null && leaderboards.Count > 0)
                                    {
                                        _localCache = new LeaderboardCached(TTDateTime.Now, leaderboards);
                                    }
									
				                    callbackWithDictionaries(leaderboards, cb);
			                    },
		                        null);
	}
	
	public static void ReportScore(long score,
	                               System.Action<Dictionary<LeaderboardType, Leaderboard>, Dictionary<LeaderboardType, Leaderboard>> cb = null,
	                               System.Action<long> failCallback = null)
	{
		// The highest unlocked region is sent as the tier both in the update and inside the
		// metadata.
		var tier = RegionDataManager.Instance.GetMaxRegionUnlocked();
		var activeHorse = UserHorseManager.GetActiveHorse();
		
		Metadata metadata = new Metadata();
		metadata.nickName = UserDataManager.Instance.userData.nickName;
		metadata.trimColor = TTUtils.ColorToRGBAString(activeHorse.trimcolor);
		metadata.trimTexture = activeHorse.trimtexture;
		metadata.shellColor = TTUtils.ColorToRGBAString(activeHorse.shellcolor);
		metadata.shellTexture = activeHorse.shelltexture;
		metadata.teamColor = TTUtils.ColorToRGBAString(activeHorse.teamcolor);
		metadata.teamTexture = activeHorse.teamtexture;
		metadata.oarColor = TTUtils.ColorToRGBAString(activeHorse.oarcolor);
		metadata.oarTexture = activeHorse.oartexture;
		metadata.tier = tier;
		metadata.profilePicUrl = UserDataManager.Instance.userData.profilePicUrl;
				
		var updates = new List<ScoreUpdate>();
		var update = new ScoreUpdate();
		update.userId = AWSManager.Instance.GetCognitoId();
		update.shard = _shard;
		update.country = TTNativeUtils.Instance.GetLocaleInfo().Region ?? string.Empty;
		update.tier = tier;
		update.racesRun = activeHorse.stats.starts;
		// Unix time from the device's UTC clock.
		update.epochTime = (new TTDateTime(System.DateTime.UtcNow)).UnixTime;
		update.score = score;
		// The metadata travels as a JSON string inside the update; fromRawEntry reverses this.
		update.metadata = JsonConvert.SerializeObject(metadata);
		updates.Add(update);
		
		// The cache is refreshed even when cb is null. On failure the unsent score is handed to
		// failCallback.
		Service.PostScores(updates,
		                   (response) => {
                               var leaderboards = fromRawLeaderboards(response.leaderboards);
					           if (leaderboards != null && leaderboards.Count > 0)
                               {
                                   _localCache = new LeaderboardCached(TTDateTime.Now, leaderboards);
                               }
					
                               if (cb != null)
                               {
				                   callbackWithDictionaries(leaderboards, cb);
                               }
			               },
		                   () => {
                               Logger.Error("Failure when attempting to post score!");
                               
                               if (failCallback != null)
                               {   
                                   failCallback(score);
                               }
			               });
	}
	
	/// <summary>
	/// Current-period boards go to regulars and previous-period boards to finals, each keyed by
	/// type. Dictionary.Add throws on a second board of the same type in one group, and that
	/// happens before the guarded call.
	/// </summary>
	private static void callbackWithDictionaries(List<Leaderboard> leaderboards, System.Action<Dictionary<LeaderboardType, Leaderboard>,
	                                             Dictionary<LeaderboardType, Leaderboard>> cb)
	{
		Dictionary<LeaderboardType, Leaderboard> regulars = new Dictionary<LeaderboardType, Leaderboard>();
		Dictionary<LeaderboardType, Leaderboard> finals = new Dictionary<LeaderboardType, Leaderboard>();
		
		foreach (Leaderboard leaderboard in leaderboards)
		{
			if (leaderboard.isForCurrentWeek)
			{
				regulars.Add(leaderboard.type, leaderboard);
			} else {
				finals.Add(leaderboard.type, leaderboard);
			}
		}
		
		// Guard against crashes inside user callbacks
		try
		{
			cb(regulars, finals);
		}
		catch (System.Exception e)
		{
			Logger.Error("Exception thrown in callback function");
			Logger.Exception(e);
		}
	}
	
	private static List<Leaderboard> fromRawLeaderboards(List<LorleZa.Leaderboard.Leaderboard> rawLeaderboards)
	{
		List<Leaderboard> leaderboards = new List<Leaderboard>();
		
		// The largest periodId in the response counts as the current period. An empty list leaves
		// it 0 and yields an empty result.
		long currentPeriod = 0;
		foreach (var rawLeaderboard in rawLeaderboards)
		{
			currentPeriod = System.Math.Max(currentPeriod, rawLeaderboard.periodId);
		}
		
		foreach (var rawLeaderboard in rawLeaderboards)
		{
			var leaderboard = new Leaderboard();
			// Dense ranking over entries in descending score order: rank rises only when a score
			// is strictly lower than the last, so 500, 500, 300 get ranks 1, 1, 2. lastScore
			// starts at long.MaxValue so the first entry gets rank 1.
			int rank = 0;
            long lastScore = long.MaxValue;
			foreach (var rawEntry in rawLeaderboard.entries)
			{
				// An entry that fails to convert, such as one with unparseable metadata JSON, is
				// logged and skipped. Rank and lastScore have already moved, so later entries keep
				// their places.
				try
				{
                    if (rawEntry.score < lastScore)
                    {
                        rank++;
                    }
                    lastScore = rawEntry.score;
					var entry = fromRawEntry(rawEntry, rank);
					leaderboard.entries.Add(entry);
				} catch (System.Exception exception)
				{
					Logger.Exception(exception);
				}
			}
			// No own record reads as score 0.
			leaderboard.ownScore = rawLeaderboard.ownRecord == null ? 0 : rawLeaderboard.ownRecord.score;
			
			switch (rawLeaderboard.leaderboardType)
			{
			    case "shard":
				    leaderboard.type = LeaderboardType.Global;

                    // continue here skips the whole board and moves to the next raw one, as in the
                    // default case.
                    if (rawLeaderboard.shard != _shard)
                    {
				        Logger.Error("Got an unexpected leaderboard shard: " + rawLeaderboard.shard);
				        continue;
                    }
				    break;
			    case "region":
				    leaderboard.type = LeaderboardType.Region;
				    leaderboard.region = rawLeaderboard.division;
				    break;
			    case "cohort":
                    leaderboard.type = LeaderboardType.League;
				    break;
			    default:
				    Logger.Error("Got an unexpected leaderboard type: " + rawLeaderboard.leaderboardType);
				    continue;
			}
			
			// With current period 42: period 42 is marked current, 41 is kept as a final board,
			// and 40 is dropped as two periods old.
			if (rawLeaderboard.periodId == currentPeriod)
			{
				leaderboard.isForCurrentWeek = true;
			} else if (rawLeaderboard.periodId < (currentPeriod - 1))
			{
				Logger.Warning(string.Format("Received a leaderboard that was {0} periods old.  Ignoring.", (currentPeriod - rawLeaderboard.periodId)));
				continue;
			}
			
			leaderboard.periodExpiration = TTDateTime.FromUnixTime(rawLeaderboard.expiration);
			leaderboard.season = rawLeaderboard.periodId;
			leaderboard.prizesAwarded = rawLeaderboard.prizesAwarded;
			
			// Prize slots 0, 1 and 2 map to first, second and third place.
			leaderboard.firstPrize = fromRawPrizes(0, rawLeaderboard.prizes);
			leaderboard.secondPrize = fromRawPrizes(1, rawLeaderboard.prizes);
			leaderboard.thirdPrize = fromRawPrizes(2, rawLeaderboard.prizes);
			
			leaderboards.Add(leaderboard);
		}
		
		return leaderboards;
	}
	
	private static LeaderboardEntry fromRawEntry(LorleZa.Leaderboard.LeaderboardEntry rawEntry, int rank)
	{
		// Uses the dense rank computed by fromRawLeaderboards and parses the metadata JSON that
		// ReportScore writes.
		return new LeaderboardEntry { score = rawEntry.score,
		                              isOwnEntry = rawEntry.isOwnEntry,
                                      metadata = JsonConvert.DeserializeObject<Metadata>(rawEntry.metadata),
                                      rank = rank,
                                      countryCode = rawEntry.country };
	}
	
	/// <summary>
	/// Copies only the cash and premium keys that are present; a short list or a missing key leaves
	/// 0.
	/// </summary>
	private static Prize fromRawPrizes(int index, List<Dictionary<string, long>> prizes)
	{
		Prize prize = new Prize();
		if (prizes.Count > index)
		{
			var rawPrize = prizes[index];
			
			if (rawPrize.ContainsKey("cash"))
			{
				prize.cash = rawPrize["cash"];
			}
			if (rawPrize.ContainsKey("premium"))
			{
				prize.premium = rawPrize["premium"];
			}
		}
		return prize;
	}
}
