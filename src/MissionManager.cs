// The game's mission type names: MissionType holds the strings that Mission.type carries.
public static class MissionManager
{
	public static class MissionType
	{
		public const string Championship = RaceType.RACE_CHAMPIONSHIP;
	}
}
