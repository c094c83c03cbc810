using UnityEngine;

// A premium boat texture in the colour picker; tapping it tells the appearance screen to use its sprite.
public class LockedHorseTextureButton : MonoBehaviour
{
	public delegate void SelectedHandler(LockedHorseTextureButton button);
	public static event SelectedHandler OnSelected;

	public UISprite ButtonSprite;

	void OnClick()
	{
		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
