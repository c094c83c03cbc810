/*
 * Plays a photo-finish effect on a Canvas. DoEffect enables the canvas, plays the sound, and
 * starts both the flare growth and the white flash. Update raises the flash alpha to 0.75 at
 * FLASH_SPEED per second and grows the flare toward 256 at FLARE_SPEED. Each effect then disables
 * the canvas and resets itself. DoWhiteFade runs the flash alone.
 */
using UnityEngine;

public class PhotoFinishEffectScript : MonoBehaviour
{	
	public RectTransform Flare;
	public CanvasGroup Flash;
	private Canvas _canvas;

	bool _flashInProgress;
	bool _flareInProgress;

	float _alpha;
	float _flareSize;

	public float FLASH_SPEED;
	public float FLARE_SPEED;


	void Awake()
	{
		_canvas = GetComponent<Canvas>();
		_canvas.enabled = false;
	}

	void Update () 
	{
		if (_flashInProgress)
		{
			if (_alpha < .75f)
			{
				// For example, with FLASH_SPEED 1.5 the alpha reaches 0.75 in about 0.5 s.
				_alpha += FLASH_SPEED * Time.deltaTime;
				Flash.alpha = _alpha;
			}
			else
			{
				// Disabling the shared canvas here also hides a flare that is still growing.
				_canvas.enabled = false;
				_alpha = 0;
				_flashInProgress = false;
				Flash.alpha = 0;
			}
		}

		if (_flareInProgress)
		{
			if (_flareSize < 256)
			{
				_flareSize += FLARE_SPEED * Time.deltaTime;
				Flare.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _flareSize);
				Flare.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _flareSize);
			}
			else
			{
				_canvas.enabled = false;
				_flareInProgress = false;
				_flareSize = 0;
				Flare.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _flareSize);
				Flare.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _flareSize);
			}
		}
	}

	private void DoFlash()
	{
		_flashInProgress = true;
	}

	private void DoFlare()
	{
		_flareInProgress = true;
	}

	public void DoEffect()
	{
		AudioManager.instance.PlayPhotoFinishSound();
		_canvas.enabled = true;
		DoFlare();
		DoFlash();
	}

	public void DoWhiteFade()
	{
		_canvas.enabled = true;
		_flashInProgress = true;
	}
}
