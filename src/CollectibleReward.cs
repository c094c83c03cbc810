/// <summary>
/// Pairs a Collectible with how many of it are granted.
/// </summary>
public class CollectibleReward {
    public Collectible Item;
    public int Amount;
}
