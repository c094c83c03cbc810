/*
 * Plain data for a box: id, class, rewards, weight, crown flag.
 */
using System.Collections.Generic;

public class MysteryBox {
	public string Id;
	public CollectibleClass Class;
	public List<CollectibleReward> CollectibleRewards;
	public int Weight;
	public bool IsCrownBox;
}
