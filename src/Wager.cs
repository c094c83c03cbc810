/// <summary>
/// Holds a bet's stake, its winnings and a premium cost, which defaults to zero.
/// </summary>
public class Wager{
    public uint BetAmount;
    public uint WinAmount;
    public int PremiumCost;

    public Wager(uint betAmount, uint winAmount, int premiumCost = 0){
        BetAmount = betAmount;
        WinAmount = winAmount;
        PremiumCost = premiumCost;
    }
}
