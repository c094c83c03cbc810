using UnityEngine;

// One hull choice of the ship builder (breeding) screen: shows the offered boat of its type and
// announces itself when tapped.
public class ShipBuilderButtonComponent : MonoBehaviour
{
	public enum ShipType
	{
		Standard,
		Premium,
		Hybrid
	}

	public delegate void SelectedHandler(ShipBuilderButtonComponent component);
	public static event SelectedHandler OnSelected;

	public ShipType TheShipType;
	public UILabel TitleLabel;
	public UILabel SubtitleLabel;

	public Horse MyHorse { get; private set; }

	public void SetData(Horse horse)
	{
		MyHorse = horse;
		// The catalogue copy does not carry its type, so the button gives it its own.
		MyHorse.breed = TheShipType.ToString().ToLower();

		TitleLabel.text = iLoc.T((LocalizationKey)TheShipType.ToString());
		SubtitleLabel.text = horse.name;
	}

	void OnClick()
	{
		if (MyHorse != null && OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
