/// <summary>
/// Holds a localization key in lower case, with null or empty turning into an empty string, so
/// lookups match the lowercased keys iLoc.LoadDictionary builds. The implicit conversions let plain
/// strings be passed as keys, and let keys be used wherever a string is expected, such as the
/// lookup in iLoc.T. The static fields name keys used from code.
/// </summary>
public class LocalizationKey
{
	/// <summary>
	/// Never null: the constructor stores either the lowercased key or an empty string.
	/// </summary>
	private string _key;

	public LocalizationKey(string key)
	{
		if (!string.IsNullOrEmpty(key))
		{
			// Uses the current culture, the same ToLower call LoadDictionary applies to the file's
			// keys.
			_key = key.ToLower();
		}
		else
		{
			_key = string.Empty;
		}
	}
	
	public override string ToString()
	{
		return _key;
	}
	
	public static implicit operator LocalizationKey(string key)
	{
		return new LocalizationKey(key);
	}
	
	/// <summary>
	/// A null LocalizationKey reference throws here instead of converting to null.
	/// </summary>
	public static implicit operator string(LocalizationKey key)
	{
		return key.ToString();
	}

	// Keys named in code (keys are case-insensitive).
	public static readonly LocalizationKey OKAY = new LocalizationKey("OKAY");
	/// <summary>
	/// Keys may contain spaces; LoadDictionary keeps everything before a line's first '=' as the
	/// key, so this matches a line starting "NO THANKS=".
	/// </summary>
	public static readonly LocalizationKey NO_THANKS = new LocalizationKey("NO THANKS");
	public static readonly LocalizationKey READY = new LocalizationKey("READY");
	public static readonly LocalizationKey REWARD = new LocalizationKey("REWARD");
	public static readonly LocalizationKey DAY = new LocalizationKey("DAY");
	public static readonly LocalizationKey LOCKED = new LocalizationKey("LOCKED");
	public static readonly LocalizationKey COMPLETE = new LocalizationKey("COMPLETE");
	public static readonly LocalizationKey Unlocked = new LocalizationKey("UNLOCKED");
	public static readonly LocalizationKey Tier = new LocalizationKey("tier");
	public static readonly LocalizationKey CHAMPION = new LocalizationKey("CHAMPION");
	/// <summary>
	/// Same key as CHAMPION; both lowercase to "champion".
	/// </summary>
	public static readonly LocalizationKey Champion = new LocalizationKey("CHAMPION");
	public static readonly LocalizationKey Championship = new LocalizationKey("CHAMPIONSHIP");
	public static readonly LocalizationKey JOCKEY_SILK = new LocalizationKey("JOCKEY SILK");
	/// <summary>
	/// Same key as JOCKEY_SILK.
	/// </summary>
	public static readonly LocalizationKey Jockey_Silk = new LocalizationKey("JOCKEY SILK");
	public static readonly LocalizationKey EXIT_RACE = new LocalizationKey("EXIT RACE");
	public static readonly LocalizationKey RACE_RESULTS = new LocalizationKey("RACE RESULTS");
	public static readonly LocalizationKey TIME_TO_RACE = new LocalizationKey("TIME TO RACE");
	public static readonly LocalizationKey VIDEO_INCOMPLETE = new LocalizationKey("VIDEO INCOMPLETE");
	public static readonly LocalizationKey PopupNoNickName = new LocalizationKey("popupNoNickName");
	public static readonly LocalizationKey PopupNoHorseName = new LocalizationKey("popupNoHorseName");
	public static readonly LocalizationKey PopupNoJockeyName = new LocalizationKey("popupNoJockeyName");
	/// <summary>
	/// Mixed case still matches, since both sides are lowercased.
	/// </summary>
	public static readonly LocalizationKey LocalRetentionNotif_DayOne = new LocalizationKey("localRetentionNotif_DayOne");
	public static readonly LocalizationKey LocalRetentionNotif_DayTwo = new LocalizationKey("localRetentionNotif_DayTwo");
	public static readonly LocalizationKey LocalRetentionNotif_DayThree = new LocalizationKey("localRetentionNotif_DayThree");
	public static readonly LocalizationKey LocalRetentionNotif_DaySeven = new LocalizationKey("localRetentionNotif_DaySeven");
	public static readonly LocalizationKey LocalRetentionNotif_DayFourteen = new LocalizationKey("localRetentionNotif_DayFourteen");
	public static readonly LocalizationKey LocalRetentionNotif_DayTwentyOne = new LocalizationKey("localRetentionNotif_DayTwentyOne");
	public static readonly LocalizationKey LocalRetentionNotif_DayThirty = new LocalizationKey("localRetentionNotif_DayThirty");
}
