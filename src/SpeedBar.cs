// The race HUD's speed bar: HorseController pushes the user boat's speed into it every physics frame.
using UnityEngine;

public class SpeedBar : MonoBehaviour
{
	public static SpeedBar Instance;

	public UISprite Bar;			// filled sprite, full at top speed
	public UILabel SpeedLabel;		// optional read-out of the raw speed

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

	// pctOfTop: current speed / top speed; rawSpeed: current speed in world units per second
	public void SetSpeed(float pctOfTop, float rawSpeed)
	{
		if (Bar != null)
		{
			Bar.fillAmount = Mathf.Clamp(pctOfTop, 0f, 1f);
		}
		if (SpeedLabel != null)
		{
			SpeedLabel.text = rawSpeed.ToString("0.0");
		}
	}
}
