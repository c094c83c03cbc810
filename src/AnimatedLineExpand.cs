/*
 * Awake collapses the X scale before the first frame; Start then expands it to 1 over 0.7 s after
 * a 0.25 s pause.
 */
using UnityEngine;

using DG.Tweening;

[RequireComponent(typeof(UISprite))]
public class AnimatedLineExpand : MonoBehaviour {
	Transform spriteTransform;

	void Awake() {
		transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
	}

	// Use this for initialization
	void Start () {
		transform.DOScaleX(1.0f, 0.7f).SetDelay(0.25f);
	}
}
