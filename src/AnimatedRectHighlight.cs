/*
 * Runs a highlight sprite clockwise around a rectangle of _size, stretching it along each edge as
 * it goes. Animate1 to Animate4 each tween one edge relative to the current position and chain to
 * the next on completion, so the loop never ends. Every edge also starts a grow tween that chains
 * into a shrink. Start takes the UISprite from the same object, so it must be there.
 */
using UnityEngine;


using DG.Tweening;

public class AnimatedRectHighlight : MonoBehaviour {

	UISprite _highlight;

	public Vector2 _size = new Vector2(134.0f, 75.0f);

	public float moveSpeed = 200.0f;
	public bool isLowerRight = false;

	Vector2 _highlightStandardSize;

	float stretchPercent = 0.8f;

	// Use this for initialization
	void Start () {
		_highlight = this.GetComponent<UISprite>();
		_highlightStandardSize = new Vector2(_highlight.width, _highlight.height);

		// The lower-right variant begins on the leftward bottom edge instead of the rightward top
		// edge.
		if (isLowerRight) {
			Animate3();
		} else {
			Animate1();
		}
	}

	// 1. Go top right
	void Animate1() {
		transform.DOLocalMoveX(transform.localPosition.x + _size.x, _size.x / moveSpeed, false).SetEase(Ease.Linear)
			.OnComplete(Animate2);

		GrowWidth();
	}

	// 2. Go bottom right
	void Animate2() {
		transform.DOLocalMoveY(transform.localPosition.y - _size.y, _size.y / moveSpeed, false).SetEase(Ease.Linear)
			.OnComplete(Animate3);

		GrowHeight();
	}

	// 3. Go bottom left
	void Animate3() {
		transform.DOLocalMoveX(transform.localPosition.x - _size.x, _size.x / moveSpeed, false).SetEase(Ease.Linear)
			.OnComplete(Animate4);

		GrowWidth();
	}

	// 4. Go top left
	void Animate4() {
		transform.DOLocalMoveY(transform.localPosition.y + _size.y, _size.y / moveSpeed, false).SetEase(Ease.Linear)
			.OnComplete(Animate1);

		GrowHeight();
	}

	void GrowWidth() {
		// With the defaults, a horizontal edge takes 134 / 200 = 0.67 s; the width grows by 0.8 ×
		// 134 ≈ 107 over the first 0.335 s and shrinks back over the next, peaking mid-edge.
		DOTween.To(() => _highlight.width, x => _highlight.width = x, (int)(_highlightStandardSize.x + (_size.x * stretchPercent)), (_size.x / moveSpeed) * 0.5f)
			.SetEase(Ease.Linear)
			.OnComplete(ShrinkWidth);
	}

	void ShrinkWidth() {
		DOTween.To(() => _highlight.width, x => _highlight.width = x, (int)_highlightStandardSize.x, (_size.x / moveSpeed) * 0.5f)
			.SetEase(Ease.Linear);
	}

	void GrowHeight() {
		DOTween.To(() => _highlight.height, x => _highlight.height = x, (int)(_highlightStandardSize.y + (_size.y * stretchPercent)), (_size.y / moveSpeed) * 0.5f)
			.SetEase(Ease.Linear)
				.OnComplete(ShrinkHeight);
	}

	void ShrinkHeight() {
		DOTween.To(() => _highlight.height, x => _highlight.height = x, (int)_highlightStandardSize.y, (_size.y / moveSpeed) * 0.5f)
			.SetEase(Ease.Linear);
	}
}
