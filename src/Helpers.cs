/*
 * Gathers shared game helpers on one MonoBehaviour that publishes itself through the static
 * instance in Awake, so other code reads and sets its public flags (queued popups, race state,
 * scene to load) through that reference. Static parsers turn strings into numbers with fallbacks.
 * Instance methods map experience to levels through a ten-entry table rebuilt on each query, map
 * texture names to countries, colours and special-texture checks, load textures from Resources and
 * build localized race strings. Two coroutines step the main camera's field of view, and a capped
 * dictionary caches profile textures; Awake must run before that cache or _userName is used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Helpers : MonoBehaviour
{
    /* Attribute Names */
    public const string ATTR1 = "Speed";
    public const string ATTR2 = "Acceleration";
    public const string ATTR3 = "Stamina";
    public const string ATTR4 = "Finish";
    public const string ATTR5 = "Form";
	
	/// <summary>
	/// Assigned in Awake; if several Helpers components wake, the last one to run Awake is the one
	/// stored.
	/// </summary>
	public static Helpers instance;

    /// <summary>
    /// Values are ordered from weakest to best start; GetRaceStartResultString turns each into a
    /// localization key.
    /// </summary>
    public enum RaceStartResult
    {
        OKAY = 0,
        GOOD = 1,
        GREAT = 2,
        PERFECT = 3
    }

    /// <summary>
    /// Durations in seconds, e.g. HOUR is 60 × MINUTE (3600) and ONE_DAY is 24 × HOUR (86400).
    /// </summary>
    public static class SecondSpans
    {
        public const int ONE_DAY = 86400;
        public const int TWO_DAYS = 172800;
        public const int THREE_DAYS = 259200;
        public const int SEVEN_DAYS = 604800;
        public const int FOURTEEN_DAYS = 1209600;
        public const int TWENTYONE_DAYS = 1814400;
        public const int THIRTY_DAYS = 2505600;
        public const int MINUTE = 60;
        public const int HOUR = 3600;
    }

    /// <summary>
    /// Stays null until GenerateLevelTable runs, which each level query calls first.
    /// </summary>
    private int[] LEVELS = null;

    public bool _levelUpQueued = false;

    public RaceStartResult _raceStartResult = RaceStartResult.OKAY;

    /// <summary>
    /// Shuffles in place with a Fisher–Yates pass and returns the same array object, logging its
    /// contents before and after; an empty array is returned unchanged and logs "{}\n{}".
    /// </summary>
    public int[] ShuffleArray(int[] origArray)
    {
        string log = "{";
        for(int i = 0; i < origArray.Length; i++)
        {
            log += origArray[i] + ",";
        }
        log += "}\n";

        for(int i = 0; i < origArray.Length; i++)
        {
            int tmp = origArray[i];
            // The int overload of Random.Range excludes its maximum, so the swap partner lies in
            // [i, Length-1], and picking i itself lets an element stay put.
            int randomIndex = UnityEngine.Random.Range(i, origArray.Length);
            origArray[i] = origArray[randomIndex];
            origArray[randomIndex] = tmp;
        }

        log += "{";
        for(int i = 0; i < origArray.Length; i++)
        {
            log += origArray[i] + ",";
        }
        log += "}";
        Logger.Debug(log);

        return origArray;
    }

    /// <summary>
    /// TryParse writes 0 into its out argument when parsing fails, so the saved copy restores the
    /// caller's default: SafeInt("abc", 5) logs an error and returns 5.
    /// </summary>
    public static int SafeInt(string str, int defaultInt = 0)
    {
        int defaultCopy = defaultInt;

        if(!int.TryParse(str, out defaultInt))
        {
            Logger.Error("Failed to parse " + str);
            defaultInt = defaultCopy;
        }

        return defaultInt;
    }

    public bool QUEUE_INTERSTITIAL = false;
    public bool QUEUE_RATE_POPUP = false;
    public bool QUEUE_INVITE_FRIENDS = false;
    public bool IS_DEBUG_RACE = false;

	//checks to see if cup was won this session
	public bool QUEUE_CUP_WIN = false;
	
	public Dictionary<string, Texture> ProfilePictureCache;
	
	// Use this for initialization
	void Awake () 
	{
		instance = this;
        // Keeps only the last '/'-separated segment of the personal folder path, e.g.
        // "/home/player" gives "player"; a path ending in '/' leaves an empty string.
        _userName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        var strs = _userName.Split('/');
        if(strs.Length > 0)
        {
            _userName = strs[strs.Length-1];
        }
		// Created here, so AddTextureToPictureCache called before Awake would hit a null
		// dictionary.
		ProfilePictureCache = new Dictionary<string, Texture>();
	}

	public bool IsInRace { get; set; }

    public string FORCE_SCREEN_LOAD = string.Empty;
    public bool ALLOW_UPGRADE_PROMPTS = true;
    public bool ALLOW_BREEDING_PROMPTS = true;

    public string _lastRequirement = string.Empty;
    public string _upgradeDeepLink = string.Empty;
    public bool _mainMenuNeedsUpdate = true;

    public string _userName = string.Empty;

    public string SCENE_TO_LOAD = string.Empty;
    public bool BOOT_PROMPT = true;
	
	// Visibility sub-method	
	public void SetGameObjVis(GameObject go, bool visibility)
	{
		foreach (Transform t in go.transform)
		{
			t.gameObject.SetActive(visibility);
		}		
	}
	
	/*******************
	*  INT_FROM_STRING *
	*******************/
	public static int IntFromString(string s)
	{
		int output;
        bool bSuccess = Int32.TryParse(s, out output);
        if (!bSuccess) output = 0; 
		
		return output;
	}
	
	/*********************
	*  FLOAT_FROM_STRING *
	*********************/
	public static float FloatFromString(string s)
	{
		float output;
        // float.TryParse follows the current culture, so "1.5" can fail and give 0 where the
        // decimal separator is a comma.
        bool bSuccess = float.TryParse(s, out output);
        if (!bSuccess) output = 0.0f;
		
		return output;
	}
	
	/// <summary>
	/// Builds one stat line only for positive values, e.g. (2, ATTR1) gives "+2 Speed\n"; zero or
	/// negative gives an empty string.
	/// </summary>
	string CheckAttr(float f, string name)
	{
		string attr = string.Empty;
		if (f > 0)
		{
			attr += "+" + f + " " + name + "\n";
		}
		return attr;
	}
	
	/// <summary>
	/// Returns the highest index whose threshold is at or below xp, stopping at the first larger
	/// one: xp 0 gives level 1 (50 is above it), xp 130 gives 3, xp 2900 or more gives 9, and xp
	/// below -2 gives 0.
	/// </summary>
	public int GetLevelFromXP(int xp)
	{
		GenerateLevelTable();
		int level = 0;
		for (int i = 0; i < LEVELS.Length; ++i)
		{
			if (xp >= LEVELS[i])
			{
				level = i;
			}
			else
			{
				break;
			}
		}
		return level;
	}
	
	/// <summary>
	/// Returns the absolute threshold of the next level, not the XP remaining: xp 130 gives
	/// LEVELS[4] = 200. The bound Length - 1 keeps i + 1 in range, so xp at or above 2900 gives
	/// 2900 itself.
	/// </summary>
	public int GetDistanceToNextLevel(int xp)
	{
		GenerateLevelTable();
		int dist = 0;
		for (int i = 0; i < LEVELS.Length - 1; ++i)
		{
			if (xp >= LEVELS[i])
			{
				dist = LEVELS[i + 1];
			}
			else
			{
				break;
			}
		}
		return dist;
	}

	/// <summary>
	/// Rebuilt on every call; the two negative entries make level 1 the floor for any xp of -1 or
	/// more.
	/// </summary>
	void GenerateLevelTable()
	{
		LEVELS = new int[10];
		LEVELS[0] = -2;
		LEVELS[1] = -1;
		LEVELS[2] = 50;
		LEVELS[3] = 125;
		LEVELS[4] = 200;
		LEVELS[5] = 300;
		LEVELS[6] = 700;
		LEVELS[7] = 1200;
		LEVELS[8] = 1900;
		LEVELS[9] = 2900;
	}
	
	public float MapRange(float srcVal, float srcMin, float srcMax, float tgtMin, float tgtMax)
	{
		// Linear interpolation with no clamping, e.g. MapRange(5, 0, 10, 100, 200) = 100 + 5 × 100
		// / 10 = 150; equal srcMin and srcMax divide by zero, giving infinity or NaN.
		return tgtMin + (((srcVal - srcMin) * (tgtMax - tgtMin)) / (srcMax - srcMin));
	}
	
	/// <summary>
	/// Must run through StartCoroutine; each end of frame lowers the FOV by 0.04, so 38 to 33 takes
	/// 125 frames and can end up to 0.04 below target. It ends at once if the FOV is already at or
	/// below target.
	/// </summary>
	public IEnumerator SmoothZoomIn(float targetFov = 33f)
	{
        if (this != null && Camera.main != null)
        {
            while (Camera.main.fieldOfView > targetFov)
            {
                yield return new WaitForEndOfFrame();
                Camera.main.fieldOfView -= 0.04f;
            }
        }
	}

	/// <summary>
	/// Mirror of SmoothZoomIn, raising the FOV by 0.04 per frame until it reaches or passes
	/// targetFov.
	/// </summary>
	public IEnumerator SmoothZoomOut(float targetFov = 38.00f)
	{
        if (this != null && Camera.main != null)
        {
            while (Camera.main.fieldOfView < targetFov)
            {
                yield return new WaitForEndOfFrame();
                Camera.main.fieldOfView += 0.04f;
            }
        }
	}
	
	/// <summary>
	/// Unknown names return an empty string; the returned keys are the same names
	/// GetIsSpecialOarTexture accepts.
	/// </summary>
	public string GetCountrySpriteFromJockeyColor(string textureName)
	{
		string country = string.Empty;
		switch (textureName)
		{
			case "Shirt_UnitedKingdom":
			{
				country = "UK";
				break;
			}
			case "Shirt_Ireland":
			{
				country = "Ireland";
				break;
			}
			case "Shirt_France":
			{
				country = "France";
				break;
			}
			case "Shirt_HongKong":
			{
				country = "HongKong";
				break;
			}
			case "Shirt_Japan":
			{
				country = "Japan";
				break;
			}
			case "Shirt_Canada":
			{
				country = "Canada";
				break;
			}
			case "Shirt_Australia":
			{
				country = "Australia";
				break;
			}
			case "Shirt_USA":
			{
				country = "USA";
				break;
			}
			case "Shirt_UnitedArabEmirates":
			{
				country = "UAE";
				break;
			}
			case "Shirt_Germany":
			{
				country = "Germany";
				break;
			}
		}
		return country;
	}
	
	public Color GetColorFromJockeyColor(string textureName)
	{
		// Black is returned for any name not listed; country shirts share the colour of the
		// matching plain shirt group.
		Color color = Color.black;	
		switch (textureName)
		{
			case "Shirt_BlackYellow":
			{
				color = new Color(38f / 255f, 38f / 255f, 38f / 255f);
				break;
			}
			case "Shirt_BlueYellow":
			case "Shirt_Australia":
			case "Shirt_France":
			case "Shirt_UnitedKingdom":
			case "Shirt_USA":
			{
				color = new Color(2f / 255f, 17f / 255f, 133f / 255f);
				break;
			}
			case "Shirt_GreenRed":
			{
				color = new Color(27f / 255f, 69f / 255f, 30f / 255f);
				break;
			}
			case "Shirt_OrangeWhite":
			case "Shirt_Ireland":
			{
				color = new Color(238f / 255f, 109f / 255f, 0f / 255f);
				break;
			}
			case "Shirt_PurpleWhite":
			{
				color = new Color(51f / 255f, 9f / 255f, 86f / 255f);
				break;
			}
			case "Shirt_PinkWhite":
			{
				color = new Color(255f / 255f, 2.55f / 255f, 187f / 255f);
				break;
			}
			case "Shirt_RedWhite":
			case "Shirt_Canada":
			case "Shirt_HongKong":
			case "Shirt_Japan":
			case "Shirt_Germany":
			case "Shirt_UnitedArabEmirates":
			{
				color = new Color(165f / 255f, 21f / 255f, 21f / 255f);
				break;
			}
			case "Shirt_SkyblueGreen":
			{
				color = new Color(14f / 255f, 95f / 255f, 124f / 255f);
				break;
			}
		}
		return color;
	}
	
	/// <summary>
	/// True only for the listed exotic coat textures; every other name, null included, gives false.
	/// </summary>
	public bool GetIsSpecialHorseTexture(string textureName)
	{
		bool isSpecialTexture = false;
		switch (textureName)
		{
			case "Horse_Cow_Black":
			case "Horse_Cow_Brown":
			case "Horse_Okapi":
			case "Horse_Spotted":
			case "Horse_Tiger":
			case "Horse_Zebra_Brown":
			case "Horse_Zebra_Panda":
			case "Horse_Zebra_White":
			{
				isSpecialTexture = true;
				break;
			}
		}
		return isSpecialTexture;
	}
	
	/// <summary>
	/// True for exactly the country shirt textures that GetCountrySpriteFromJockeyColor maps.
	/// </summary>
	public bool GetIsSpecialMaskTexture(string textureName)
	{
		bool isSpecialTexture = false;
		switch (textureName)
		{
			case "Shirt_Australia":
			case "Shirt_France":
			case "Shirt_UnitedKingdom":
			case "Shirt_USA":
			case "Shirt_Ireland":
			case "Shirt_Canada":
			case "Shirt_HongKong":
			case "Shirt_Japan":
			case "Shirt_Germany":
			case "Shirt_UnitedArabEmirates":
			{
				isSpecialTexture = true;
				break;
			}
		}
		return isSpecialTexture;
	}
	
	/// <summary>
	/// Takes the country keys returned by GetCountrySpriteFromJockeyColor rather than shirt texture
	/// names.
	/// </summary>
	public bool GetIsSpecialOarTexture(string textureName)
	{
		bool isSpecialTexture = false;
		switch (textureName)
		{
			case "Australia":
			case "France":
			case "UK":
			case "USA":
			case "Ireland":
			case "Canada":
			case "HongKong":
			case "Japan":
			case "Germany":
			case "UAE":
			{
				isSpecialTexture = true;
				break;
			}
		}
		return isSpecialTexture;
	}
	
	public Color32 GetColorFromHorseColor(string textureName)
	{
		// The default equals the Horse_Black colour, so unknown names look black.
		Color32 color = new Color32(28, 27, 34, 255);
		switch (textureName)
		{
			case "Horse_Black":
			case "Horse_BlackWhite":
			{
				color = new Color32(28, 27, 34, 255);
				break;
			}
			case "Horse_Brown":
			{
				color = new Color32(74, 29, 17, 255);
				break;
			}
			case "Horse_BrownCombo1":
			{
				color = new Color32(52, 26, 20, 255);
				break;
			}
			case "Horse_BrownCombo2":
			{
				color = new Color32(65, 35, 25, 255);
				break;
			}
			case "Horse_BrownCombo3":
			{
				color = new Color32(80, 46, 33, 255);
				break;
			}
			case "Horse_BrownCombo4":
			{
				color = new Color32(102, 74, 55, 255);
				break;
			}
			case "Horse_BrownCombo5":
			{
				color = new Color32(58, 27, 19, 255);
				break;
			}
			case "Horse_BrownDark":
			{
				color = new Color32(49, 23, 17, 255);
				break;
			}
			case "Horse_BrownLight":
			{
				color = new Color32(141, 84, 62, 255);
				break;
			}
			case "Horse_BrownMedium":
			{
				color = new Color32(98, 48, 34, 255);
				break;
			}
			case "Horse_Gray":
			{
				color = new Color32(163, 154, 145, 255);
				break;
			}
			case "Horse_GrayCombo1":
			case "Horse_GrayCombo2":
			{
				color = new Color32(90, 88, 88, 255);
				break;
			}
			case "Horse_GrayDark":
			{
				color = new Color32(60, 56, 52, 255);
				break;
			}
			case "Horse_GrayMedium":
			{
				color = new Color32(106, 100, 94, 255);
				break;
			}
			case "Horse_Slate":
			{
				color = new Color32(63, 66, 71, 255);
				break;
			}
			case "Horse_TanDark":
			{
				color = new Color32(147, 93, 70, 255);
				break;
			}
			case "Horse_TanLight":
			{
				color = new Color32(177, 139, 102, 255);
				break;
			}
			case "Horse_TanMedium":
			{
				color = new Color32(171, 117, 86, 255);
				break;
			}
			case "Horse_White":
			{
				color = new Color32(208, 202, 197, 255);
				break;
			}
		}
		return color;
	}
	
	/// <summary>
	/// Loads Resources/HorseTextures/&lt;folder&gt;/&lt;fileName&gt; with no file extension; the as
	/// cast yields null when nothing loads or the asset is not a Texture. A null or empty fileName
	/// loads the placeholder texture instead.
	/// </summary>
	public Texture GetTexture(string folder, string fileName, Horse horse = null)
	{
		Texture tex = null;
		if (fileName != null && fileName != string.Empty)
		{
			string folderPath = Path.Combine("HorseTextures", folder);
			tex = Resources.Load(Path.Combine(folderPath, fileName)) as Texture;
		}
		else
		{
			tex = (Texture)Resources.Load("placeholdertexture");
		}
		return tex;
	}

	public LocalizedString GetRaceNameFromType(string raceType)
	{
		// The race type doubles as the localization key, except "FTUE Race", which uses the
		// "Beginner Sprint" entry.
		string key = raceType;
		switch (raceType)
		{
			case "FTUE Race":
				key = "Beginner Sprint";
				break;
		}
		return iLoc.T(key);
	}

	public LocalizedString GetRaceStartResultString(RaceStartResult startResult)
	{
		string key = "StartResult_OKAY";
		switch (startResult)
		{
		case RaceStartResult.OKAY:
			key = "StartResult_OKAY";
			break;

		case RaceStartResult.GREAT:
			key = "StartResult_GREAT";
			break;

		case RaceStartResult.PERFECT:
			key = "StartResult_PERFECT";
			break;

		// GOOD reaches this default, as does any integer cast to RaceStartResult outside the four
		// named values.
		default:
			key = "StartResult_GOOD";
			break;
		}

		return iLoc.T(key);
	}	

    public static void CheckForRegionUnlock()
    {
        int currentRegion = RegionDataManager.Instance.CUR_REGION;
        // Clamped to [1, MAX_REGIONS]; at the last region nextRegion equals currentRegion, so
        // nothing unlocks. With CUR_REGION 2 and MAX_REGIONS 5, region 3 unlocks once region 2 is
        // defeated.
        int nextRegion = Mathf.Clamp(currentRegion + 1, 1, RegionDataManager.Instance.MAX_REGIONS);
        if(nextRegion > currentRegion && RegionDataManager.Instance.IsRegionDefeated(currentRegion))
        {
            RegionDataManager.Instance.SetRegionLockStatus(nextRegion, false);
        }
    }

	/// <summary>
	/// Adds only new keys, so a duplicate key keeps its first texture; once the count passes 151
	/// one entry is dropped, keeping at most 151.
	/// </summary>
	public void AddTextureToPictureCache(string key, Texture tex)
	{
		if (!ProfilePictureCache.ContainsKey(key))
		{
			ProfilePictureCache.Add(key, tex);

			if (ProfilePictureCache.Count > 151)
			{
                // Removes whichever entry the dictionary enumerates first; .NET does not promise
                // that this is the oldest one added.
                Dictionary<string, Texture>.Enumerator e = ProfilePictureCache.GetEnumerator();
				e.MoveNext();
				KeyValuePair<string, Texture> kvp = e.Current;

				if (ProfilePictureCache.ContainsKey(kvp.Key))
				{
					ProfilePictureCache.Remove(kvp.Key);
				}
			}
		}
	}
}
