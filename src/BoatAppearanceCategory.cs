// Part of the boat a BoatAppearanceData swatch paints (read by name from the boat colour JSON).
public enum BoatAppearanceCategory
{
	Hull,
	Trim,
	Oars,
	Jersey
}
