// Rarity class of a mystery box / collectible. Config data casts column numbers to it, so the order is 0..4.
public enum CollectibleClass
{
	Basic,
	Silver,
	Gold,
	Platinum,
	Legendary
}
