// Stand-in for the PreciseLocale plugin (the device's locale: language, region, currency), read from this
// machine's current culture. A device always has a region: a culture that names none (LANG=C) answers US.
using System.Globalization;

public static class PreciseLocale
{
	private const string DefaultRegion = "US";

	private static CultureInfo Culture { get { return CultureInfo.CurrentCulture; } }

	private static RegionInfo RegionOf()
	{
		CultureInfo c = Culture;
		try
		{
			return new RegionInfo(c.IsNeutralCulture || string.IsNullOrEmpty(c.Name) ? DefaultRegion : c.Name);
		}
		catch (System.ArgumentException)
		{
			return new RegionInfo(DefaultRegion);
		}
	}

	public static string GetLanguageID()
	{
		return Culture.TwoLetterISOLanguageName;
	}

	public static string GetLanguage()
	{
		CultureInfo c = Culture;
		return (c.IsNeutralCulture || string.IsNullOrEmpty(c.Name) ? c : c.Parent).EnglishName;
	}

	// Two-letter country code.
	public static string GetRegion()
	{
		return RegionOf().TwoLetterISORegionName;
	}

	public static string GetCurrencyCode()
	{
		return RegionOf().ISOCurrencySymbol;
	}

	public static string GetCurrencySymbol()
	{
		return Culture.NumberFormat.CurrencySymbol;
	}
}
