/*
 * Message types for the leaderboard service, plus a Service class that builds requests and sends
 * them through WebService.Call under the "leaderboard" service name. GetLeaderboards packs the
 * user, shard and country into one request, and PostScores sends a batch of ScoreUpdate items. On
 * failure, the action and error type are logged and the optional errorCb runs without arguments.
 */
using System;
using System.Collections.Generic;
using LorleZa;
using Newtonsoft.Json;

namespace LorleZa.Leaderboard
{
	public class GetLeaderboardsRequest
	{
		[JsonProperty(Required = Required.Always)]
		public string userId;
		
		[JsonProperty(Required = Required.Always)]
		public long shard;
		
		[JsonProperty(Required = Required.Always)]
		public string country;
	}
	
	public class GetLeaderboardsResponse
	{
		[JsonProperty(Required = Required.Always)]
		public List<Leaderboard> leaderboards;
	}
	
	public class Leaderboard
	{
		[JsonProperty(Required = Required.Always)]
		public long shard;
		
		[JsonProperty(Required = Required.Always)]
		public string leaderboardType;
		
		[JsonProperty(Required = Required.AllowNull)]
		public string division; // If tiered or team, the tier or team of the player.

		/// <summary>
		/// May be null in a response, but the key has to be present.
		/// </summary>
		[JsonProperty(Required = Required.AllowNull)]
		public LeaderboardEntry ownRecord;

		[JsonProperty(Required = Required.Always)]
		public long expiration;
		
		[JsonProperty(Required = Required.Always)]
		public bool prizesAwarded;
		
		[JsonProperty(Required = Required.Always)]
		public List<Dictionary<string, long>> prizes;
		
		[JsonProperty(Required = Required.Always)]
		public long periodId;

		/// <summary>
		/// Required.Always accepts an empty list but not a missing or null one.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public List<LeaderboardEntry> entries;
	}

	public class LeaderboardEntry
	{
		[JsonProperty(Required = Required.Always)]
		public long score;

		[JsonProperty(Required = Required.Always)]
		public bool isOwnEntry;
		
		[JsonProperty(Required = Required.Always)]
		public string country;

		/// <summary>
		/// Unlike ScoreUpdate.metadata, this value may be null.
		/// </summary>
		[JsonProperty(Required = Required.AllowNull)]
		public string metadata;
	}

	public class PostScoresRequest
	{
		[JsonProperty(Required = Required.Always)]
		public List<ScoreUpdate> scores;
		
	}
	
	public class ScoreUpdate
	{
		[JsonProperty(Required = Required.Always)]
		public long epochTime;

		[JsonProperty(Required = Required.Always)]
		public string userId;
		
		[JsonProperty(Required = Required.Always)]
		public long shard;
		
		[JsonProperty(Required = Required.Always)]
		public string country;

		[JsonProperty(Required = Required.Always)]
		public long tier;
		
		[JsonProperty(Required = Required.Always)]
		public long racesRun;
		
		[JsonProperty(Required = Required.Always)]
		public long score;
		
		/// <summary>
		/// Because of Required.Always, a null metadata makes serialization throw, so every
		/// ScoreUpdate needs a non-null string here.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public string metadata;
	}

	public class PostScoresResponse
	{
		[JsonProperty(Required = Required.Always)]
		public List<Leaderboard> leaderboards;
	} 
	
	/// <summary>
	/// Holds the same periodId and type as LeaderboardMetaData in the awards namespace, plus a
	/// required place.
	/// </summary>
	public class AwardMetadata
	{
		[JsonProperty(Required = Required.Always)]
		public long periodId;
		
		[JsonProperty(Required = Required.Always)]
		public string type;
		
		[JsonProperty(Required = Required.Always)]
		public int place;
	}

	public class Service
	{
		private class Actions
		{
			public static readonly string PostScores = "postscores";
			public static readonly string GetLeaderboards = "getleaderboards";
		}

		/// <summary>
		/// Copies the arguments into the request without checking them, so a null userId or country
		/// breaks the Required.Always rule on GetLeaderboardsRequest.
		/// </summary>
		public static void GetLeaderboards(string userId, long shard, string country, Action<GetLeaderboardsResponse> cb = null, Action errorCb = null)
		{
			var request = new GetLeaderboardsRequest();
			request.userId = userId;
			request.shard = shard;
			request.country = country;
			Call(Actions.GetLeaderboards, request, cb, errorCb);
		}

		public static void PostScores(List<ScoreUpdate> scores, Action<PostScoresResponse> cb = null, Action errorCb = null)
		{
			var request = new PostScoresRequest();
			request.scores = scores;
			Call(Actions.PostScores, request, cb, errorCb);
		}

		/// <summary>
		/// Works the same way as the awards Call: A is inferred from cb, and errorMessage is not
		/// logged.
		/// </summary>
		private static void Call<Q, A> (string action, Q request, Action<A> cb = null, Action errorCb = null)
		{
			WebService.Call("leaderboard", action, request, cb, (string errorType, string errorMessage)=>{
				Logger.Error("Could not "+action+": "+errorType);
				if (errorCb != null)
				{
					errorCb();
				}
			});
		}
	}
}
