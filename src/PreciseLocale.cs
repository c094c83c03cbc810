using System.Globalization;

// The device locale (language, region, currency), read from this machine's current culture.
public static class PreciseLocale
{
	private static CultureInfo Culture { get { return CultureInfo.CurrentCulture; } }

	private static RegionInfo RegionOf()
	{
		CultureInfo c = Culture;
		if (c.IsNeutralCulture || string.IsNullOrEmpty(c.Name))
		{
			return null;
		}
		try
		{
			return new RegionInfo(c.Name);
		}
		catch (System.ArgumentException)
		{
			return null;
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

	// Two-letter country code, or null when the culture names no region.
	public static string GetRegion()
	{
		RegionInfo r = RegionOf();
		return r != null ? r.TwoLetterISORegionName : null;
	}

	public static string GetCurrencyCode()
	{
		RegionInfo r = RegionOf();
		return r != null ? r.ISOCurrencySymbol : null;
	}

	public static string GetCurrencySymbol()
	{
		return Culture.NumberFormat.CurrencySymbol;
	}
}
