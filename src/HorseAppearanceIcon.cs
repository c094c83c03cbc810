using UnityEngine;

// Small boat portrait: hull, trim, oars and jersey sprites tinted with a horse's (boat's) colours,
// or a lock when the horse cannot be shown yet.
public class HorseAppearanceIcon : MonoBehaviour
{
	public UISprite Hull;
	public UISprite Trim;
	public UISprite Oars;
	public UISprite Jersey;
	public GameObject LockedIcon;

	public void SetHorseIcon(Horse horse)
	{
		if (horse == null)
		{
			SetLockedHorse();
			return;
		}
		Paint(Hull, horse.shellcolor);
		Paint(Trim, horse.trimcolor);
		Paint(Oars, horse.oarcolor);
		Paint(Jersey, horse.teamcolor);
		if (LockedIcon != null)
		{
			LockedIcon.SetActive(false);
		}
	}

	public void SetLockedHorse()
	{
		Hide(Hull);
		Hide(Trim);
		Hide(Oars);
		Hide(Jersey);
		if (LockedIcon != null)
		{
			LockedIcon.SetActive(true);
		}
	}

	private static void Paint(UISprite sprite, Color color)
	{
		if (sprite != null)
		{
			sprite.gameObject.SetActive(true);
			sprite.color = color;
		}
	}

	private static void Hide(UISprite sprite)
	{
		if (sprite != null)
		{
			sprite.gameObject.SetActive(false);
		}
	}
}
