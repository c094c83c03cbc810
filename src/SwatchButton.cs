using UnityEngine;

// One colour/texture swatch of the boat appearance screen. Tapping it announces its
// BoatAppearanceData (the screen paints the boat and deselects the others), then marks it selected.
public class SwatchButton : MonoBehaviour
{
	public delegate void SwatchSelectedHandler(BoatAppearanceData data);
	public static event SwatchSelectedHandler OnSwatchSelected;

	public UISprite Swatch;
	public GameObject SelectedIndicator;

	private BoatAppearanceData _data;

	public void SetData(BoatAppearanceData data, string spriteName, Color color)
	{
		_data = data;
		name = data.id ?? name;
		if (Swatch != null)
		{
			Swatch.spriteName = spriteName;
			Swatch.color = color;
		}
	}

	public void Select()
	{
		if (SelectedIndicator != null)
		{
			SelectedIndicator.SetActive(true);
		}
	}

	public void Deselect()
	{
		if (SelectedIndicator != null)
		{
			SelectedIndicator.SetActive(false);
		}
	}

	void OnClick()
	{
		if (_data == null)
		{
			return;
		}
		if (OnSwatchSelected != null)
		{
			OnSwatchSelected(_data);
		}
		Select();
	}
}
