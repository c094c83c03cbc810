//
// ASSOCIATED FLAGS
//
public static class RaceType
{
    public const string RACE_EXHIBITION = "Exhibition Race";
    public const string RACE_MAJOR = "Major Event";
    public const string RACE_WARMUP = "Warmup Race";
    public const string RACE_FTUE = "FTUE Race";
    public const string RACE_CHAMPIONSHIP = "Championship";

    public class RaceBonus
    {
        public int Start;
        public int Fame;
        public int Finish;
        public int Odds;
        public uint Wager;

        public RaceBonus()
        {
        }

        /// <summary>
        /// Adds only the four int parts and leaves Wager out: Start 10, Fame 5, Finish 20 and Odds
        /// 0 give 35 whatever Wager holds.
        /// </summary>
        public int GetTotal()
        {
            return Start + Fame + Finish + Odds;
        }
    }

    public enum RaceLength
    {
        SPRINT,
        FULL,
        /// <summary>
        /// Aliases share values: QUARTERMILE is SPRINT (0) and Long is FULL (1), so the names in
        /// each pair compare equal.
        /// </summary>
        QUARTERMILE = SPRINT,
        Long = FULL
    }

    public enum RaceWeather
    {
        CLEAR,
        SUNSET,
        RAINY
    }
}
