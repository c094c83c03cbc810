/*
 * Slides a horse across a fixed track while rocking it, then announces its arrival through a
 * static event shared by every horse. The event passes the horse's own place label and index so
 * that one subscriber can tell the horses apart.
 */
using UnityEngine;
using System;


using DG.Tweening;

public class AnimatedDailyBonusHorse : MonoBehaviour {

	public delegate void FinishHandler(GameObject placeLabel, int myIdx);
	public static event FinishHandler OnFinishLineCrossed;

	public static void RaiseHorseAcrossFinishLine(GameObject placeLabel, int myIdx) {
		if (OnFinishLineCrossed != null) {
			OnFinishLineCrossed(placeLabel, myIdx);
		}
	}

	private DG.Tweening.Tweener rotator;

	public GameObject MyPlaceLabel;
	public int MyIndex;


	// Use this for initialization
	void Start () {
		MyPlaceLabel.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	}

	public void StartRace(float time) {
		transform.DOLocalMoveX(345.0f, time, true)
			.SetEase(Ease.Linear)
			.OnComplete(OnRaceFinish);

		// A random start delay of up to 0.5 s keeps several horses rocking out of step.
		rotator = transform.DOLocalRotate(new Vector3(0.0f, 0.0f, -8.0f), 0.4f)
			.SetLoops(1000, LoopType.Yoyo)
				.SetDelay(UnityEngine.Random.Range(0.0f, 0.5f));

	}

	void OnRaceFinish() {
		// Kill(false) stops the rocking without jumping to its end, so the rotation is eased back
		// to level next.
		rotator.Kill(false);
		transform.DOLocalRotate(new Vector3(0,0,0), 0.1f);

		RaiseHorseAcrossFinishLine(MyPlaceLabel, MyIndex);
	}
}
