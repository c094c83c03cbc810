using UnityEngine;

// A country flag in the team colour picker; tapping it tells the appearance screen to use the flag.
public class CountryColorSelector : MonoBehaviour
{
	public delegate void SelectedHandler(CountryColorSelector selector);
	public static event SelectedHandler OnSelected;

	public UISprite CountryIcon;

	void OnClick()
	{
		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
