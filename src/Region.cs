// Colour regions used by UIUtils.GetColorForRegion: compared as ints with a region (tier) index, each
// region sharing its colour with the _Icon value after it.
public enum Region
{
	England,
	Europe,
	Europe_Icon,
	Japan,
	Japan_Icon,
	America,
	America_Icon,
	SouthAmerica,
	SouthAmerica_Icon
}
