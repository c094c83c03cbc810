/*
 * Bobs an object forever between its start position and Amount further along the axis chosen by
 * Direction, taking 0.5 s each way with a sine ease-in.
 */
using UnityEngine;


using DG.Tweening;

public class Bounce : MonoBehaviour {

	public enum BounceDirection {
		UPDOWN,
		LEFTRIGHT
	}

	public BounceDirection Direction;
	public float Amount;

	// Use this for initialization
	void Start () {
		if (Direction == BounceDirection.UPDOWN) {
			transform.DOLocalMoveY(transform.localPosition.y + Amount, 0.5f, false).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
		}
		if (Direction == BounceDirection.LEFTRIGHT) {
			transform.DOLocalMoveX(transform.localPosition.x + Amount, 0.5f, false).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);
		}
	}
}
