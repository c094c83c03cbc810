/*
 * Tracks upgrades that take time and applies their effects once they finish. Start checks every
 * upgrade type in regions 1 through MAX_REGIONS and polls, once a second, each one still running;
 * BeginUpgrade starts the same polling for a new upgrade. When UpgradeManager reports an upgrade
 * complete, it is marked finished. Its boosts then go onto the horse of that tier, its level
 * advances, the spend is tracked and OnTimedUpgradeFinished fires. Upgrade-time overrides from
 * "upgrade_time_overrides" are applied at start and on each download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class TimedUpgradeManager : MonoBehaviour
{
	public static TimedUpgradeManager Instance;
	
	public delegate void TimedUpgradeFinishedHandler(int tier, string category);
	public static event TimedUpgradeFinishedHandler OnTimedUpgradeFinished;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		// Check for any time-based upgrades in progress from previous sessions
		CheckForAllUpgradesInProgress();

		OnDataDownloaded(TTDynamicData.GetLocalDynamicData());
		TTDynamicData.OnDataDownloaded += OnDataDownloaded;
	}

	private void OnDestroy()
	{
		TTDynamicData.OnDataDownloaded -= OnDataDownloaded;	
	}

	private void OnDataDownloaded(Dictionary<string, JObject> friendlyDictionary)
	{
		if (friendlyDictionary.ContainsKey("upgrade_time_overrides"))
		{
			Logger.Info("OnDataDownloaded ... found upgrade_time_overrides", "cyan");
			try
			{
				Dictionary<string, DynamicUpgradeTimeOverride> upgradesDictionary = friendlyDictionary["upgrade_time_overrides"].ToObject<Dictionary<string, DynamicUpgradeTimeOverride>>();
				UpdateUpgradeDetailsFromDict(upgradesDictionary);
			}
			catch (Exception e)
			{
				Logger.Exception(e);
			}
		}
		else
		{
			Logger.Warning("No upgrade_time_overrides found.");
		}
	}
	
	public void UpdateUpgradeDetailsFromDict(Dictionary<string, DynamicUpgradeTimeOverride> upgradeList)
	{
		if (upgradeList != null && upgradeList.Count > 0)
		{
			UpgradeManager upgradeManager = UpgradeManager.Instance;
			
			foreach (var kvp in upgradeList)
			{
				// With no UpgradeManager, every entry only logs a warning and nothing is applied.
				if (upgradeManager != null)
				{
					var theKey = kvp.Key;
					// Keys look like "tier2_upgrade5_level3", which gives tier 2, upgrade 5 and
					// level 3. A key that does not split into exactly three parts is skipped
					// without a log.
					var split = theKey.Split('_');
					if (split.Length == 3)
					{
						int tier = -1;
						int upgradeId = -1;
						int level = -1;
						int time = -1;
						
						var tierRaw = split[0].Replace("tier", string.Empty);
						var upgradeRaw = split[1].Replace("upgrade", string.Empty);
						var lvlRaw = split[2].Replace("level", string.Empty);
						var tierParsed = int.TryParse(tierRaw, out tier);
						var upgradeParsed = int.TryParse(upgradeRaw, out upgradeId);
						var lvlParsed = int.TryParse(lvlRaw, out level);
						if(tierParsed && upgradeParsed && lvlParsed)
						{
							var timeOverride = kvp.Value;
							if(timeOverride != null)
							{
								if(timeOverride.time.HasValue)
								{
									time = timeOverride.time.Value;
									Logger.Info("Updating timed upgrade for " + tier + "_" + upgradeId + "_" + level + " to " + timeOverride.time + "m", "magenta");
									upgradeManager.ChangeTimeOnTimedUpgrade(tier, upgradeId, level, time);
								}
							}
						}
						else
						{
							Logger.Warning("Failed to parse upgrade id for - " + theKey);
						}
					}
				}
				else
				{
					Logger.Warning("Error parsing timed upgrade - " + kvp.Key.ToString());
				}
			}
		}
	}
	
	public bool AreAnyUpgradesInProgress()
	{
		int maxRegion = RegionDataManager.Instance.MAX_REGIONS;
		bool anyBeingUpgraded = false;

		for (int region = 1; region <= maxRegion; region++)
		{
			List<string> upgradesList = UpgradeManager.Instance.GetUpgradesList(region);
			foreach (string type in upgradesList)
			{
				// Uses |= so the result is true if any upgrade in any region is in progress.
				anyBeingUpgraded |= UpgradeManager.IsUpgradeInProgress(region, type);
			}
		}
		
		return anyBeingUpgraded;
	}

	public void BeginUpgrade(Upgrade upgrade)
	{
		UpgradeManager.BeginUpgrade(upgrade);
		// UpgradeManager must record the start first: a poll that finds the upgrade not in
		// progress treats it as finished and stops at once.
		StartCoroutine(ListenForUpgradeFinish(upgrade.tier, upgrade.category));
	}

	private void CheckForAllUpgradesInProgress()
	{
		int maxRegion = RegionDataManager.Instance.MAX_REGIONS;

		for (int region = 1; region <= maxRegion; region++)
		{
			List<string> upgradesList = UpgradeManager.Instance.GetUpgradesList(region);
			foreach (string type in upgradesList)
			{
				// Region numbers are passed on as the tier.
				StartProcessingForUpgrade(region, type);
			}
		}
	}
	
	/// <summary>
	/// An upgrade that is already complete gets finished inside CheckIfUpgradeFinished, so a
	/// coroutine starts only for one still running.
	/// </summary>
	private void StartProcessingForUpgrade(int tier, string category)
	{
		// check to see if it's in progress before doing anything
		if( UpgradeManager.IsUpgradeInProgress( tier, category ) && !CheckIfUpgradeFinished( tier, category ) )
		{
			// starts a co-routine to check later if upgrade has finished.
			StartCoroutine( ListenForUpgradeFinish( tier, category ) );
		}
	}
	
	
	
	/// <summary>
	/// Returns true when the upgrade is not in progress or has just completed. In the completed
	/// case it marks the upgrade finished before raising the event, so the effects are applied from
	/// this call.
	/// </summary>
	private bool CheckIfUpgradeFinished(int tier, string category)
	{
		bool hasFinished = false;

		// make sure the upgrade is in progress
		if( !UpgradeManager.IsUpgradeInProgress( tier, category ) )
		{
			// if the upgrade isn't in progress, then the upgrade finished already.
			hasFinished = true;
		}
		else if( UpgradeManager.IsUpgradeComplete( tier, category ) == true )
		{
			UpgradeManager.MarkUpgradeFinished(tier, category);
			RaiseUpgradeFinished(tier, category, true);
			hasFinished = true;
		}

		return hasFinished;
	}
	
	
	private IEnumerator ListenForUpgradeFinish(int tier, string category)
	{
		while(true)
		{
			if( CheckIfUpgradeFinished( tier, category ) == true )
			{
				break;
			}
			
			// Polling once a second means a completion is noticed up to about a second late.
			yield return new WaitForSeconds(1.0f);
		}
	}

	
	public static void RaiseUpgradeFinished(int tier, string category, bool whileAway = false)
	{
		// The boosts come from the upgrade GetNextUpgrade returns, read before AdvanceUpgradeLevel
		// runs.
		Upgrade upgrade = UpgradeManager.Instance.GetNextUpgrade(tier, category);
		
		if (upgrade != null)
		{
			Logger.Info(String.Format("Processing timed upgrade [{0},{1},{2}]", upgrade.tier, upgrade.category, upgrade.level), "cyan");
			Horse h = UserHorseManager.GetHorseByTier(upgrade.tier);
			h.attr1 += upgrade.boost_attr1;
			h.attr2 += upgrade.boost_attr2;
			h.attr3 += upgrade.boost_attr3;
			h.attr4 += upgrade.boost_attr4;
			
			UpgradeManager.Instance.AdvanceUpgradeLevel(upgrade.tier, upgrade.category);

			// Records a single sink event: the premium cost when it is positive, otherwise the
			// cash cost.
			if (upgrade.cost_premium > 0)
			{
				TTAnalyticsManager.Instance.TrackResourceEvent("sink", "premium", upgrade.cost_premium, "Upgrade", upgrade.name + upgrade.level);
			}
			else
			{
				TTAnalyticsManager.Instance.TrackResourceEvent("sink", "cash", upgrade.cost_cash, "Upgrade", upgrade.name + upgrade.level);
			}
		}
		else 
		{
			Logger.Error(string.Format("RaiseUpgradeFinished on an invalid upgrade: [{0},{1}]",tier,category));
		}

		// alert any listeners
		if( OnTimedUpgradeFinished != null )
		{
			// Listeners are told even when no upgrade was found, with the tier and category as
			// passed in.
			Logger.Debug("*** OnTimedUpgradeFinished - whileaway=" + whileAway);
			OnTimedUpgradeFinished(tier, category);
		}
	}
}

public class DynamicUpgradeTimeOverride
{
	/// <summary>
	/// Required.Always means each override object must carry a non-null time. Otherwise converting
	/// the whole dictionary throws, and no overrides are applied.
	/// </summary>
	[JsonProperty(Required = Required.Always)]
	public int? time;
}
