// What a collectible (mystery box reward) pays out in.
public enum CollectibleType
{
	Cash,
	Premium
}
