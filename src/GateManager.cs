/*
 * Animates the starting gate transforms with DOTween tweens and hides the gate through the
 * assigned InGameGateMover.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

#pragma warning disable 0618
#pragma warning disable 0108

public class GateManager : MonoBehaviour {

	public static GateManager Instance;
	public InGameGateMover GateMover;
	
	public Transform[] FrontGatesLeft;
	public Transform[] FrontGatesRight;
	public Transform[] RearGatesLeft;
	public Transform[] RearGatesRight;
	
	void Awake() {
		Instance = this;
	}

	public void MoveGateFromTrack() {
		GateMover.HideGate();
	}
	
	public void OpenGates() {
		StartCoroutine(DoOffsetGateOpening());
	}
	
	/// <summary>
	/// Opens the left front gates one per frame, then the right ones. Each is rotated by -45 or +45
	/// degrees in LocalAxisAdd mode, so a second call adds another 45 degrees on top.
	/// </summary>
	private System.Collections.IEnumerator DoOffsetGateOpening() {
		for (int i = 0; i < FrontGatesLeft.Length; i++) {
			FrontGatesLeft [i].DORotate(new Vector3(0, -45, 0), 0.2f, RotateMode.LocalAxisAdd);
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < FrontGatesRight.Length; i++) {
			FrontGatesRight [i].DORotate(new Vector3 (0, 45, 0), 0.2f, RotateMode.LocalAxisAdd);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// The lane number is 1-based, so lane 1 maps to index 0. Lane 0, or a lane above the array
	/// length, throws.
	/// </summary>
	public void ShutGateAtLaneNumber(int lane) {
		RearGatesLeft[lane-1].DOLocalRotate(Vector3.zero, 0.2f);
		RearGatesRight[lane-1].DOLocalRotate(Vector3.zero, 0.2f);
	}
}
