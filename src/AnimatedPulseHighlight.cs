/*
 * Pulses one or two glow sprites forever: each loop grows to 1.5 times its start scale while
 * fading out over one second, then restarts from the captured start values.
 */
using UnityEngine;


using DG.Tweening;

public class AnimatedPulseHighlight : MonoBehaviour {

	public UISprite glow1;
	public UISprite glow2;

	float time = 1.0f;

	// Use this for initialization
	void Start () {
		if (glow1 != null) {
			glow1.transform.DOScale(Vector3.one * 1.5f, time).SetLoops(-1, LoopType.Restart);
			DOTween.To(() => glow1.alpha, x => glow1.alpha = x, 0f, time).SetLoops(-1, LoopType.Restart);
		}
		if (glow2 != null) {
			// glow2 lags by 0.25 s so the two rings pulse in turn.
			glow2.transform.DOScale(Vector3.one * 1.5f, time).SetDelay(0.25f).SetLoops(-1, LoopType.Restart);
			DOTween.To(() => glow2.alpha, x => glow2.alpha = x, 0f, time).SetDelay(0.25f).SetLoops(-1, LoopType.Restart);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
