using UnityEngine;

// The country map of the scrolling map screen: the region's map picture and one marker per major
// race city (locked, current or won).
public class CountryMap : MonoBehaviour
{
	public UISprite MapImage;
	public MapMajorCity[] Cities;

	// isForward is the paging direction; the screen slides the map in from that side itself.
	public void SetNextMap(int region, bool isForward)
	{
		CountryEnum country = TTCountry.GetCountryFromRegion(region);
		if (MapImage != null)
		{
			MapImage.spriteName = "Map" + country;
		}

		if (Cities == null)
		{
			return;
		}
		bool isLocked = RegionDataManager.Instance.GetIsRegionLocked(region);
		int curMajor = RegionDataManager.Instance.GetCurRaceTypeIndexForRegion("Major Event", region);
		for (int i = 0; i < Cities.Length; i++)
		{
			if (Cities[i] == null)
			{
				continue;
			}
			int majorIdx = i + 1;
			MapMajorCity.CityIconTypes icon = MapMajorCity.CityIconTypes.LOCKED;
			if (!isLocked && majorIdx < curMajor)
			{
				icon = MapMajorCity.CityIconTypes.COMPLETE;
			}
			else if (!isLocked && majorIdx == curMajor)
			{
				icon = MapMajorCity.CityIconTypes.CURRENT;
			}
			Cities[i].SetIcon(icon);
		}
	}
}
