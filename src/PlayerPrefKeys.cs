// Names of the PlayerPrefs entries the game reads and writes (several are debug switches).
public static class PlayerPrefKeys
{
	public const string UseOldMap = "debug.useOldMap";
	public const string SkipFTUE = "debug.skipFtue";
	public const string SetHorseToMission = "debug.setHorseToMission";
	public const string SkipGameplay = "debug.skipGameplay";
	public const string ForceDailyBonus = "debug.forceDailyBonus";
	public const string LoadingTipIndex = "loading.tipIndex";
	public const string FacebookId = "facebook.id";
	public const string FirstTimeEnergyGrant = "firstTimeEnergyGrant";
	public const string AllInCooldownTime = "wager.allInCooldownTime";
	public const string NumWagerBuybacksToday = "wager.numBuybacksToday";
}
