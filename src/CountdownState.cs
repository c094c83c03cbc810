/*
 * Starts the countdown phase: hides the HUD when one exists, locks the horses in the gate and
 * shows the countdown screen, then reports itself active until StateEnd is called.
 */
using UnityEngine;

public class CountdownState : MonoBehaviour
{
	public static CountdownState Instance;
	
	private bool _isActive;

	private void Awake()
	{
		Instance = this;
		_isActive = false;
	}

	public void StateStart()
	{
		if (HUDScript.Instance != null)
        {
			HUDScript.Instance.HideHUD();
        }
		HorseManager.Instance.StickHorsesInGate();
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_COUNTDOWN, ScreenTweens.NONE, false);
		_isActive = true;
	}

	public void StateEnd()
	{
		_isActive = false;
	}

	public bool IsStateActive()
	{
		return _isActive;
	}
}
