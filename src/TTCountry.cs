/*
 * Maps CountryEnum values to the sprite names of the ten championship countries and to region
 * indices 1 to 10, and back again. For those ten countries the sprite-name and region-index
 * lookups invert each other. Fallbacks differ by direction: an unknown country gives an empty
 * sprite name or index 999, while an unknown index or name gives USA.
 */
using UnityEngine;


public static class TTCountry {
#region Sprites

    /// <summary>
    /// Any country not listed yields an empty string.
    /// </summary>
    public static string GetSpriteNameFromCountry(CountryEnum country) 
	{
		string spriteName = string.Empty;
		switch( country )
		{
		case CountryEnum.UnitedKingdom:
		{
			spriteName = "UK";
			break;
		}
		case CountryEnum.Ireland:
		{
			spriteName = "Ireland";
			break;
		}
		case CountryEnum.France:
		{
			spriteName = "France";
			break;
		}
		case CountryEnum.HongKong:
		{
			spriteName = "HongKong";
			break;
		}
		case CountryEnum.Japan:
		{
			spriteName = "Japan";
			break;
		}
		case CountryEnum.Canada:
		{
			spriteName = "Canada";
			break;
		}
		case CountryEnum.Australia:
		{
			spriteName = "Australia";
			break;
		}
		case CountryEnum.USA:
		{
			spriteName = "USA";
			break;
		}
		case CountryEnum.UnitedArabEmirates:
		{
			spriteName = "UAE";
			break;
		}
		case CountryEnum.Germany:
		{
			spriteName = "Germany";
			break;
		}
		default:
			break;
		}
		
		return spriteName;
	}
	
	/// <summary>
	/// Exact, case-sensitive match against the ten names GetSpriteNameFromCountry returns; "uk" or
	/// null gives false.
	/// </summary>
	public static bool GetIsChampionshipCountry( string name )
	{
		bool bIsChamp = false;
		if( name == "UK" || name == "Ireland" || name == "France" || name == "HongKong" ||
		   name == "Japan" || name == "Canada" || name == "Australia" || name == "USA" ||
		   name == "UAE" || name == "Germany" )
		{
			bIsChamp = true;
		}
		return bIsChamp;
	}
	
	/// <summary>
	/// The order differs from the sprite switch: USA is 1 and the United Arab Emirates is 10. 999
	/// marks a country with no championship region.
	/// </summary>
	public static int GetChampionshipRegionIndex(CountryEnum country)
	{
		int Idx = 999;
		switch(country)
		{
		case CountryEnum.USA:
		{
			Idx = 1;
			break;
		}
		case CountryEnum.UnitedKingdom:
		{
			Idx = 2;
			break;
		}
		case CountryEnum.Ireland:
		{
			Idx = 3;
			break;
		}
		case CountryEnum.France:
		{
			Idx = 4;
			break;
		}
		case CountryEnum.HongKong:
		{
			Idx = 5;
			break;
		}
		case CountryEnum.Japan:
		{
			Idx = 6;
			break;
		}
		case CountryEnum.Canada:
		{
			Idx = 7;
			break;
		}
		case CountryEnum.Australia:
		{
			Idx = 8;
			break;
		}
		case CountryEnum.Germany:
		{
			Idx = 9;
			break;
		}
		case CountryEnum.UnitedArabEmirates:
		{
			Idx = 10;
			break;
		}
		default:
			break;
		}
		return Idx;
	}
	
	/// <summary>
	/// Index 999, 0 or any other unknown index returns USA, so a caller cannot tell USA from an
	/// unmatched index.
	/// </summary>
	public static CountryEnum GetCountryFromRegion(int Idx)
	{
		CountryEnum country = CountryEnum.USA;
		switch(Idx)
		{
		case 1:
		{
			country = CountryEnum.USA;
			break;
		}
		case 2:
		{
			country = CountryEnum.UnitedKingdom;
			break;
		}
		case 3:
		{
			country = CountryEnum.Ireland;
			break;
		}
		case 4:
		{
			country = CountryEnum.France;
			break;
		}
		case 5:
		{
			country = CountryEnum.HongKong;
			break;
		}
		case 6:
		{
			country = CountryEnum.Japan;
			break;
		}
		case 7:
		{
			country = CountryEnum.Canada;
			break;
		}
		case 8:
		{
			country = CountryEnum.Australia;
			break;
		}
		case 9:
		{
			country = CountryEnum.Germany;
			break;
		}
		case 10:
		{
			country = CountryEnum.UnitedArabEmirates;
			break;
		}
		default:
			break;
		}
		return country;
	}
	
	/// <summary>
	/// An empty or unknown name also returns USA.
	/// </summary>
	public static CountryEnum GetCountryFromSpriteName(string name)
	{
		CountryEnum country = CountryEnum.USA;
		switch( name )
		{
		case "USA":
		{
			country = CountryEnum.USA;
			break;
		}
		case "UK":
		{
			country = CountryEnum.UnitedKingdom;
			break;
		}		
		case "Ireland":
		{
			country = CountryEnum.Ireland;
			break;
		}
		case "France":
		{
			country = CountryEnum.France;
			break;
		}
		case "HongKong":
		{
			country = CountryEnum.HongKong;
			break;
		}
		case "Japan":
		{
			country = CountryEnum.Japan;
			break;
		}
		case "Canada":
		{
			country = CountryEnum.Canada;
			break;
		}
		case "Australia":
		{
			country = CountryEnum.Australia;
			break;
		}		
		case "Germany":
		{
			country = CountryEnum.Germany;
			break;
		}		
		case "UAE":
		{
			country = CountryEnum.UnitedArabEmirates;
			break;
		}
		default:
			break;
		}
		return country;
	}
	#endregion
}
