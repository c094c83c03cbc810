/*
 * Scales a head in and out with DOTween. It is hidden in Awake, shown in Start when equipped and
 * breeding is inactive, and deactivated after the 0.15-second shrink.
 */
using DG.Tweening;
using UnityEngine;

public class PumpkinHead : MonoBehaviour 
{
	public Transform TheHead;
	Vector3 _initScale;

	void Awake()
	{
		_initScale = TheHead.transform.localScale;
		Deactivate();
	}
	
	void Start()
	{
		if (UserDataManager.Instance != null && UserDataManager.Instance.IsPumpkinHeadEquipped() && !BarnHelpers.Instance.IsBreedingActive) {
			Show();
		}
	}

	public void Show()
	{
		Activate();
		TheHead.DOScale(_initScale, .15f);
	}

	public void Hide() {
		TheHead.DOScale(0, .15f).OnComplete(Deactivate);
	}

	void Deactivate()
	{
		TheHead.gameObject.SetActive(false);
	}

	void Activate()
	{
		TheHead.gameObject.SetActive(true);
	}
	
}
