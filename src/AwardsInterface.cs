/*
 * Fetches the player's pending awards for the Cognito identity, caches a non-empty response for
 * five minutes, and filters the awards by type for callers. Claiming runs in order: fetch, then
 * send a server request that marks the award ids whose currencies are all known claimed, then,
 * once the server confirms, credit their premium or cash. A successful claim clears the shared
 * static cache, so the next fetch goes live.
 */
using System;
using System.Collections.Generic;
using LorleZa.Awards;

public class AwardsInterface
{
	public class AwardsCached
	{
		public TTDateTime date;

		public List<Award> awards;

		public AwardsCached(TTDateTime theDate, List<Award> theAwards)
		{
			date = theDate;
			awards = theAwards;
		}
	}

	/// <summary>
	/// Shared by every caller and holds awards of all types; filtering by type happens on each
	/// request.
	/// </summary>
	private static AwardsCached _localCache;

	public static void GetPendingAwards(string awardType, Action<List<Award>> onFetchComplete, bool forceFetch = false)
	{
		// If the fetch was at 10:00, a call at 10:04 uses the cache and one at 10:06 goes live; an
		// empty response is never cached, so it leads to a refetch every time.
		if (forceFetch || _localCache == null || (_localCache != null && _localCache.date.AddMinutes(5.0) < TTDateTime.Now))
		{
			Logger.Info("CheckForAwards() live ", "orange");
			LorleZa.Awards.Service.GetPendingAwards(new GetPendingAwardsRequest
			{
				userId = AWSManager.Instance.GetCognitoId()
			}, delegate(GetPendingAwardsResponse response)
			{
				// A null passed to the callback signals failure, which differs from an empty list
				// meaning there are no matching awards.
				if (response == null || response.awards == null)
				{
					onFetchComplete(null);
					return;
				}
				if (response.awards.Count > 0)
				{
					_localCache = new AwardsCached(TTDateTime.Now, response.awards);
				}
				onFetchComplete(GetAwardsOfType(awardType, response.awards));
			}, delegate
			{
				onFetchComplete(null);
			});
		}
		else
		{
			Logger.Info("CheckForAwards() cached ", "orange");
			List<Award> list = new List<Award>();
			if (_localCache != null && _localCache.awards.Count > 0)
			{
				list = _localCache.awards;
			}
			onFetchComplete(GetAwardsOfType(awardType, list));
		}
	}

	private static List<Award> GetAwardsOfType(string awardType, List<Award> awards)
	{
		List<Award> list = new List<Award>();
		foreach (Award award in awards)
		{
			if (award.type == awardType)
			{
				list.Add(award);
			}
		}
		return list;
	}

	public static void ClaimPendingAwards(string awardType, string itemType, string itemId, Action<List<Award>> onClaimComplete, Action onClaimFailure, bool forceFetch = false)
	{
		GetPendingAwards(awardType, delegate(List<Award> pendingAwards)
		{
			if (pendingAwards == null)
			{
				onClaimFailure();
				return;
			}
			ClaimAwards(pendingAwards, itemType, itemId, onClaimComplete, onClaimFailure);
		}, forceFetch);
	}

	/// <summary>
	/// Only awards that pass ClientCanConsumeAward are collected for marking claimed and, once the
	/// claim succeeds, credited; an award with any unknown currency key is skipped whole and stays pending.
	/// </summary>
	private static void ClaimAwards(List<Award> awards, string itemType, string itemId, Action<List<Award>> onClaimSuccess, Action onClaimFailure)
	{
		List<Award> consumable = new List<Award>();
		foreach (Award award in awards)
		{
			if (!ClientCanConsumeAward(award))
			{
				continue;
			}
			consumable.Add(award);
		}
		MarkAwardsClaimed(consumable, delegate(List<Award> claimed)
		{
			foreach (Award award in claimed)
			{
				foreach (KeyValuePair<string, long> entry in award.awards)
				{
					string key = entry.Key;
					long value = entry.Value;
					if (!(key == "premium"))
					{
						if (key == "cash")
						{
							ResourceManager.Instance.AddCash((int)value, itemType, itemId);
						}
						else
						{
							Logger.Error("Tapjoy reward for invalid currency " + key);
						}
					}
					else
					{
						ResourceManager.Instance.AddPremium((int)value, itemType, itemId);
					}
				}
			}
			onClaimSuccess(claimed);
		}, onClaimFailure);
	}

	/// <summary>
	/// Checks every key rather than stopping at the first bad one, so each unknown currency gets
	/// its own warning.
	/// </summary>
	private static bool ClientCanConsumeAward(Award award)
	{
		bool result = true;
		foreach (KeyValuePair<string, long> entry in award.awards)
		{
			string key = entry.Key;
			if (key == "premium" || key == "cash")
			{
				continue;
			}
			Logger.Warning("Tapjoy reward for invalid currency " + key);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Sends only the ids; the callback receives the same award objects, to be credited.
	/// </summary>
	private static void MarkAwardsClaimed(List<Award> awardList, Action<List<Award>> onSuccess, Action onFail)
	{
		List<string> awardIds = new List<string>();
		foreach (Award award in awardList)
		{
			awardIds.Add(award.id);
		}
		ClaimAwardsRequest request = new ClaimAwardsRequest();
		request.userId = AWSManager.Instance.GetCognitoId();
		request.awardIds = awardIds;
		LorleZa.Awards.Service.ClaimAwards(request, delegate(ClaimAwardsResponse response)
		{
			if (response != null)
			{
				Logger.Info("Claim response = " + response.ToString(), "orange");
				// Dropping the cache stops later calls from returning awards that are now claimed.
				_localCache = null;
				onSuccess(awardList);
			}
			else
			{
				Logger.Error("Claim award failed because response is null");
				onFail();
			}
		}, delegate
		{
			Logger.Error("Claim award failed");
			onFail();
		});
	}
}
