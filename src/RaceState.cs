/*
 * Starts the race: switches to the broadcast camera, speeds time to 1.2 and marks itself active at
 * once. A coroutine spreads the HUD, the horse running and the race sounds over the following
 * frames.
 */
using UnityEngine;

public class RaceState : MonoBehaviour
{
	public static RaceState Instance;
    
	private bool _isActive;
	
	private void Awake()
	{
		Instance = this;
		_isActive = false;
	}

	public void StateStart()
	{
		StartCoroutine(OffsetStart());

		InGameCameraManager.Instance.SwitchToBroadcastCamera(true);

		TTUtils.SetTimeScale(1.2f);
		
		_isActive = true;
	}

	/// <summary>
	/// Each step waits for the end of a frame. The HUD appears first, then the horses run, then the
	/// gallop and gate sounds play in separate later frames.
	/// </summary>
	private System.Collections.IEnumerator OffsetStart()
	{
		// Move the stuff triggered from here to next frame so nothing from the previous race will affect anything
		yield return new WaitForEndOfFrame();

		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_GAMEPLAYHUD, ScreenTweens.NONE, true);

		yield return new WaitForEndOfFrame();
		HorseManager.Instance.SetAllHorsesRunning();
		
		yield return new WaitForEndOfFrame();
		AudioManager.instance.PlayGallopSound();
		
		yield return new WaitForEndOfFrame();
		AudioManager.instance.PlayGateOpenSound();
	}

	private void HideGateContainer()
	{
		if (this != null && GateManager.Instance != null)
		{
			GateManager.Instance.MoveGateFromTrack();
		}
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
