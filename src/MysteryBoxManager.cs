/*
 * Loads mystery box definitions from a tilde-separated text asset in Awake and picks boxes by a
 * weighted random draw within one class. It also works out the crown box cooldown from the user's
 * last claim date: the remaining seconds of a one-day window, which can be shortened by moving
 * that date back. GetHudMysteryBoxLevel picks a class with fixed odds.
 */
using System.Collections.Generic;

using UnityEngine;

public class MysteryBoxManager : MonoBehaviour
{
	public static int MAX_CROWNS = 10;
	public static MysteryBoxManager Instance;

	private List<MysteryBox> _mysteryBoxDefinitions;

	private void Awake()
	{
		Instance = this;
		_mysteryBoxDefinitions = new List<MysteryBox>();
		LoadMysteryBoxData();
	}

	private void Update()
	{
	}

	public int GetSecondsUntilCrownBoxAvailable()
	{
		// Returns -1 once a full day has passed since the last claim. Otherwise it returns ONE_DAY
		// minus the elapsed seconds, rounded to the nearest second, so 3600 seconds elapsed gives
		// ONE_DAY - 3600.
		int result = -1;
		System.TimeSpan timeSpan = TTDateTime.Now - UserDataManager.Instance.userData.lastCrownBoxClaimDate;
		if (timeSpan.TotalSeconds < Helpers.SecondSpans.ONE_DAY)
		{
			result = Helpers.SecondSpans.ONE_DAY - System.Convert.ToInt32(timeSpan.TotalSeconds);
		}
		return result;
	}

	public void ReduceMysteryBoxTimer(int secs)
	{
		TTDateTime lastCrownBoxClaimDate = UserDataManager.Instance.userData.lastCrownBoxClaimDate;
		// Moving the claim date back by secs cuts the remaining wait by the same amount.
		lastCrownBoxClaimDate = lastCrownBoxClaimDate.AddSeconds(-secs);
		UserDataManager.Instance.userData.lastCrownBoxClaimDate = lastCrownBoxClaimDate;
	}

	private void LoadMysteryBoxData()
	{
		string[] lines = TextAssetManager.Instance.MYSTERYBOX_DATA.text.Split("\n"[0]);
		foreach (string line in lines)
		{
			string[] fields = line.Split('~');
			// Rows with fewer than seven fields, such as blank lines, are skipped.
			if (fields.Length > 6)
			{
				MysteryBox item = CreateMysteryBoxFromLine(fields);
				_mysteryBoxDefinitions.Add(item);
			}
		}
	}

	/// <summary>
	/// Field layout: 0 id, 1 class name, 2 cash amount, 3 cash sprite, 4 premium amount, 5 premium
	/// sprite, 6 weight. An empty amount field leaves that reward out.
	/// </summary>
	private MysteryBox CreateMysteryBoxFromLine(string[] line)
	{
		MysteryBox mysteryBox = new MysteryBox();
		mysteryBox.CollectibleRewards = new List<CollectibleReward>();
		mysteryBox.Id = line[0];
		mysteryBox.Class = GetClassFromString(line[1]);
		if (line[2] != string.Empty)
		{
			CollectibleReward collectibleReward = new CollectibleReward();
			collectibleReward.Amount = Helpers.IntFromString(line[2]);
			Collectible collectible = new Collectible();
			collectible.ItemType = CollectibleType.Cash;
			collectible.SpriteName = line[3];
			collectibleReward.Item = collectible;
			mysteryBox.CollectibleRewards.Add(collectibleReward);
		}
		if (line[4] != string.Empty)
		{
			CollectibleReward collectibleReward2 = new CollectibleReward();
			collectibleReward2.Amount = Helpers.IntFromString(line[4]);
			Collectible collectible2 = new Collectible();
			collectible2.ItemType = CollectibleType.Premium;
			collectible2.SpriteName = line[5];
			collectibleReward2.Item = collectible2;
			mysteryBox.CollectibleRewards.Add(collectibleReward2);
		}
		mysteryBox.Weight = Helpers.IntFromString(line[6]);
		return mysteryBox;
	}

	private CollectibleClass GetClassFromString(string str)
	{
		CollectibleClass result = CollectibleClass.Basic;
		// The match ignores case; "basic" and any unknown name both give Basic.
		switch (str.ToLower())
		{
		case "silver":
			result = CollectibleClass.Silver;
			break;
		case "gold":
			result = CollectibleClass.Gold;
			break;
		case "platinum":
			result = CollectibleClass.Platinum;
			break;
		case "legendary":
			result = CollectibleClass.Legendary;
			break;
		default:
			result = CollectibleClass.Basic;
			break;
		}
		return result;
	}

	public MysteryBox GetBoxFromClass(CollectibleClass colclass)
	{
		// Keys are running weight totals. For weights 5, 3 and 2 the keys are 5, 8 and 10; a pick
		// of 6 from [0, 10) falls below 8 and returns the second box. A zero weight repeats the
		// previous total, and Dictionary.Add throws on that repeated key.
		int totalWeight = 0;
		Dictionary<int, MysteryBox> dictionary = new Dictionary<int, MysteryBox>();
		foreach (MysteryBox mysteryBoxDefinition in _mysteryBoxDefinitions)
		{
			if (mysteryBoxDefinition.Class == colclass)
			{
				totalWeight += mysteryBoxDefinition.Weight;
				dictionary.Add(totalWeight, mysteryBoxDefinition);
			}
		}
		// If no box has this class, the total stays 0, the loop finds nothing and an empty
		// MysteryBox is returned.
		MysteryBox result = new MysteryBox();
		int pick = Random.Range(0, totalWeight);
		foreach (KeyValuePair<int, MysteryBox> item in dictionary)
		{
			if (pick < item.Key)
			{
				result = item.Value;
				Logger.Info("[MysteryBox] Keno Ball Number is -> " + pick + ", returning " + result.Id, "cyan");
				break;
			}
		}
		return result;
	}

	public MysteryBox GetProgressiveBonusBoxForUser()
	{
		Logger.Warning("THIS SHOULD BE A BOX BASED ON USER CONSEC DAYS PLAYED!");
		// Always draws from the Silver boxes.
		return GetBoxFromClass(CollectibleClass.Silver);
	}

	public CollectibleClass GetHudMysteryBoxLevel()
	{
		CollectibleClass result = CollectibleClass.Basic;
		// A roll of 0–9: 9 gives Gold (10%), 7–8 give Silver (20%) and 0–6 give Basic (70%).
		int roll = Random.Range(0, 10);
		if (roll == 9)
		{
			result = CollectibleClass.Gold;
		}
		else if (roll >= 7)
		{
			result = CollectibleClass.Silver;
		}
		else
		{
			result = CollectibleClass.Basic;
		}
		Logger.Debug("BOX CLASS = " + result);
		return result;
	}
}
