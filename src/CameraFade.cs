// The game's full-screen colour fade: StartAlphaFade fades an overlay of the given colour out (fade in the
// scene, "fade down" from black) or in (fade to the colour) over the given seconds, driven by Update.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private static CameraFade _instance;

	private Color _overlayColor;
	private float _fromAlpha;
	private float _toAlpha;
	private float _duration;
	private float _elapsed;

	public static void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration)
	{
		if (_instance == null)
		{
			_instance = new GameObject("CameraFade").AddComponent<CameraFade>();
		}
		_instance.Begin(newScreenOverlayColor, isFadeIn ? 1f : 0f, isFadeIn ? 0f : 1f, fadeDuration);
	}

	private void Begin(Color color, float fromAlpha, float toAlpha, float duration)
	{
		_overlayColor = color;
		_fromAlpha = fromAlpha;
		_toAlpha = toAlpha;
		_duration = duration;
		_elapsed = 0f;
		_overlayColor.a = fromAlpha;
		enabled = true;
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = _duration > 0f ? Mathf.Clamp(_elapsed / _duration, 0f, 1f) : 1f;
		_overlayColor.a = Mathf.Lerp(_fromAlpha, _toAlpha, t);
		if (t >= 1f)
		{
			enabled = false;
		}
	}
}
