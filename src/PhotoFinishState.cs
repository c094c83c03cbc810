/*
 * Slows time to 15% with a zoom sound for a photo finish. Update then restores normal speed once
 * the accumulated time passes the tunable limit.
 */
using UnityEngine;

public class PhotoFinishState : MonoBehaviour
{
	public static PhotoFinishState Instance;
    
	private bool _isActive;
    private float elapsed;

    private void Awake()
	{
		Instance = this;
		_isActive = false;
	}

    private void Start()
    {
        GameplayCameraManager.Instance.SetShakeIntensity(0.0015f);
    }

    private void Update()
    {
        if (_isActive)
        {
            // Time.deltaTime is scaled, so at 0.15 each unit of PHOTO_FINISH_TIME takes about 6.7
            // real seconds.
            elapsed += Time.deltaTime;
            if (elapsed > Tunables.PHOTO_FINISH_TIME)
            {
                _isActive = false;
                TTUtils.SetTimeScale(1.0f);
            }
        }
    }

	public void StateStart()
	{
        _isActive = true;
        AudioManager.instance.StopAllSoundEffects();
        AudioManager.instance.PlayZoomSound();
        TTUtils.SetTimeScale(0.15f);
	}

	public void StateEnd()
	{
        InGameCameraManager.Instance.DoCameraFlash();
		_isActive = false;
	}
}
