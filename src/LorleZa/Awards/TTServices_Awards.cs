/*
 * Message types for the awards service, plus a Service class that sends them through
 * WebService.Call under the "awards" service name with a fixed action string. On failure, the
 * action and error type are logged and the optional errorCb runs without details.
 */
using System;
using System.Collections.Generic;
using LorleZa;
using Newtonsoft.Json;

namespace LorleZa.Awards
{
	public class GetPendingAwardsRequest
	{
		/// <summary>
		/// With Required.Always, Json.NET rejects a null value when writing and a missing or null
		/// value when reading.
		/// </summary>
		[JsonProperty(Required = Required.Always)]
		public string userId;
	}
	
	public class GetPendingAwardsResponse
	{
		[JsonProperty(Required = Required.Always)]
		public List<Award> awards;
	}

	public class Award
	{
		[JsonProperty(Required = Required.Always)]
		public string type;

		[JsonProperty(Required = Required.Always)]
		public string id;

		[JsonProperty(Required = Required.Always)]
		public Dictionary<string, long> awards;

		/// <summary>
		/// AllowNull means the key must be present but its value may be null.
		/// </summary>
		[JsonProperty(Required = Required.AllowNull)]
		public string metadata;
	} 

	public class ClaimAwardsRequest
	{
		[JsonProperty(Required = Required.Always)]
		public string userId;
		
		[JsonProperty(Required = Required.Always)]
		public List<string> awardIds;
	}
	
	/// <summary>
	/// Has no fields, so a successful claim carries no data.
	/// </summary>
	public class ClaimAwardsResponse
	{

	} 

	public class LeaderboardMetaData
	{
		public long periodId;
		public string type;
	}

	public class Service
	{
		private class Actions
		{
			public static readonly string GetPendingAwards = "getpendingawards";
			public static readonly string ClaimAwards = "claimawards";
		}

		public static void GetPendingAwards(GetPendingAwardsRequest request, Action<GetPendingAwardsResponse> cb = null, Action errorCb = null)
		{
			Call(Actions.GetPendingAwards, request, cb, errorCb);
		}

		public static void ClaimAwards(ClaimAwardsRequest request, Action<ClaimAwardsResponse> cb = null, Action errorCb = null)
		{
			Call(Actions.ClaimAwards, request, cb, errorCb);
		}

		/// <summary>
		/// Only errorType reaches the log; errorMessage is dropped.
		/// </summary>
		private static void Call<Q, A> (string action, Q request, Action<A> cb = null, Action errorCb = null)
		{
			WebService.Call("awards", action, request, cb, (string errorType, string errorMessage)=>{
				Logger.Error("Could not "+action+": "+errorType);
				if (errorCb != null)
				{
					errorCb();
				}
			});
		}	
	}
}
