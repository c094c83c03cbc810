// The race HUD's stamina bar: HorseController pushes the user boat's remaining finish (stamina) into it.
using UnityEngine;

public class StaminaBar : MonoBehaviour
{
	public static StaminaBar Instance;

	public UISprite Bar;			// filled sprite, empty when the boat has no stamina left

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SetStamina(float pct)
	{
		if (Bar != null)
		{
			Bar.fillAmount = Mathf.Clamp(pct, 0f, 1f);
		}
	}
}
