// The prize lines on the reward popup after a stakes season: one RewardLineItem per leaderboard award,
// showing the place from the award's metadata and the cash and premium it paid; unused lines are hidden.
using System;
using System.Collections.Generic;
using LorleZa.Awards;
using Newtonsoft.Json;
using UnityEngine;

public class LeaderboardResultRows : MonoBehaviour
{
	public RewardLineItem[] Rows;	// Rows0, Rows1, ...

	public void SetData(List<Award> awards)
	{
		for (int i = 0; i < Rows.Length; i++)
		{
			bool used = awards != null && i < awards.Count;
			Rows[i].gameObject.SetActive(used);
			if (used)
			{
				Award award = awards[i];
				Rows[i].SetData((int)GetAmount(award, "cash"), (int)GetAmount(award, "premium"), GetPlaceKey(award));
			}
		}
	}

	private static long GetAmount(Award award, string currency)
	{
		long amount;
		return award.awards != null && award.awards.TryGetValue(currency, out amount) ? amount : 0;
	}

	// "place1".."place3" as on the leaderboard's prize lines, or "" when the metadata has no place
	private static string GetPlaceKey(Award award)
	{
		if (string.IsNullOrEmpty(award.metadata))
		{
			return string.Empty;
		}
		try
		{
			return "place" + JsonConvert.DeserializeObject<LorleZa.Leaderboard.AwardMetadata>(award.metadata).place;
		}
		catch (Exception e)
		{
			Logger.Exception(e);
			return string.Empty;
		}
	}
}
