using UnityEngine;

// Header artwork of the map and race intro: the picture of the race type, plus the country flag
// for a championship.
public class MapHeaderImage : MonoBehaviour
{
	public UISprite HeaderImage;
	public UISprite Flag;

	public void SetImage(string missionType)
	{
		string spriteName = "CircuitRaceImage";
		switch (missionType)
		{
		case "Major Event":
			spriteName = "MajorRaceImage";
			break;
		case "Warmup Race":
			spriteName = "OnlineStakesImage";
			break;
		case "Championship":
			spriteName = "ChampionShipImage";
			break;
		}
		if (HeaderImage != null)
		{
			HeaderImage.spriteName = spriteName;
		}
		if (Flag != null && missionType != "Championship")
		{
			Flag.gameObject.SetActive(false);
		}
	}

	public void SetFlag(int region)
	{
		if (Flag != null)
		{
			Flag.gameObject.SetActive(true);
			Flag.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(region));
		}
	}
}
