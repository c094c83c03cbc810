/*
 * Enters the race-end phase by restoring normal time scale and sliding in the brief finish screen
 * from the left.
 */
using UnityEngine;

public class RaceEndState : MonoBehaviour
{
    public static RaceEndState Instance;

    private bool _isActive;
    
    private void Awake()
    {
        Instance = this;
        _isActive = false;
    }

    private void Start() { }

    public void StateStart()
    {
        TTUtils.SetTimeScale(1.0f);
        if (ScreenManager.Instance != null)
        {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_RACEFINISHBRIEF, ScreenTweens.TWEEN_LEFT, false);

            // The flag is set only when a ScreenManager exists, but the time scale is reset either
            // way.
            _isActive = true;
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
