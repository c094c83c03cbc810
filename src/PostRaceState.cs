/*
 * Marks the post-race phase active and shows the full race-finish screen; StateEnd clears the
 * flag.
 */
using UnityEngine;

public class PostRaceState : MonoBehaviour
{
	public static PostRaceState Instance;

	private bool _isActive;

	private void Awake()
	{
		Instance = this;
		_isActive = false;
	}

	private void Start() { }

	public void StateStart()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_RACEFINISHFULL, "TWEEN_NONE", true);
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
