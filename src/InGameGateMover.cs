/*
 * Rolls the gate away with DOTween: over 12 seconds at constant speed the container slides to
 * local X −311 while both wheel sets spin three full turns.
 */
using UnityEngine;
using DG.Tweening;

public class InGameGateMover : MonoBehaviour
{
	public Transform GateContainer;
	public Transform GateFrontWheels;
	public Transform GateBackWheels;
	
	public void HideGate()
	{
		GateContainer.DOLocalMoveX(-311, 12f).SetEase(Ease.Linear);
		GateFrontWheels.DOLocalRotate( new Vector3(0,0,-1080), 12f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
		GateBackWheels.DOLocalRotate( new Vector3(0,0,-1080), 12f, RotateMode.FastBeyond360).SetEase(Ease.Linear);
	}
}
