using UnityEngine;

// Artwork of the race on sale (TTRuntimeVars.raceDealRaceId, e.g. "derby"): the race id is the sprite name.
public class SpecialEventGraphic : MonoBehaviour
{
	public UISprite Graphic;

	public void UpdateGraphic(string raceId)
	{
		UISprite sprite = Graphic != null ? Graphic : GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(raceId))
		{
			sprite.spriteName = raceId;
		}
	}
}
