/*
 * Shows a map city's state by setting one sprite to a lock, trophy or check image chosen by the
 * enum value.
 */
using UnityEngine;

public class MapMajorCity : MonoBehaviour {

	public UISprite icon;

	private string _circle;
	private string _trophy;
	private string _lock;

	void Start () {		
	}

	public void SetIcon(CityIconTypes iconType) {		
		string sprName = string.Empty;
		switch(iconType) {
		case CityIconTypes.LOCKED:
			sprName = "lockSmall";
			break;
		case CityIconTypes.CURRENT:			
			sprName = "MapCityTrophy";
			break;
		case CityIconTypes.COMPLETE:						
			sprName = "CheckSmall";
			break;
		}
		

		// Any enum value outside the three cases leaves the name empty; MakePixelPerfect then
		// resizes the widget to the new image's native size.
		if (icon != null) {
			icon.spriteName = sprName;
			icon.MakePixelPerfect();
		}
	}

	void Update () {		
	}

	public enum CityIconTypes {
		LOCKED,
		CURRENT,
		COMPLETE
	}
}
