// One boat's row in the race results (RaceFinishFull: place, boat, time) and in the online stakes line-up
// (OnlineRaceIntro: boat, jockey, odds; no place). Widget depths stack on BaseDepth.
using DG.Tweening;
using UnityEngine;

public class ResultRow : MonoBehaviour
{
	public UILabel PlaceLabel;
	public UILabel NameLabel;
	public UILabel InfoLabel;		// finish time, or the jockey's name in the stakes line-up
	public UILabel OddsLabel;		// stakes odds such as "3:1"
	public int BaseDepth;

	public bool IsUserHorseInRow;

	private UIWidget[] _widgets;
	private int[] _depthOffsets;

	void Awake()
	{
		CacheDepths();
	}

	// place < 1 leaves the place blank; animate pops the row in after delay seconds
	public void SetData(Horse horse, int place, string info, string odds, bool animate, float delay)
	{
		gameObject.SetActive(true);

		if (PlaceLabel != null)
		{
			PlaceLabel.text = place > 0 ? place.ToString() : string.Empty;
		}
		if (NameLabel != null)
		{
			NameLabel.text = horse != null ? horse.name : string.Empty;
		}
		if (InfoLabel != null)
		{
			InfoLabel.text = info;
		}
		if (OddsLabel != null)
		{
			OddsLabel.text = odds;
		}

		if (animate)
		{
			transform.DOKill();
			transform.localScale = Vector3.zero;
			transform.DOScale(1f, 0.25f).SetDelay(delay).SetEase(Ease.OutBack);
		}
	}

	public void SetIsUserRow()
	{
		IsUserHorseInRow = true;
	}

	// Restacks the row's own widgets on BaseDepth, keeping their order from the prefab.
	public void SetDepths()
	{
		CacheDepths();
		for (int i = 0; i < _widgets.Length; i++)
		{
			if (_widgets[i] != null)
			{
				_widgets[i].depth = BaseDepth + _depthOffsets[i];
			}
		}
	}

	private void CacheDepths()
	{
		if (_widgets != null)
		{
			return;
		}
		_widgets = GetComponentsInChildren<UIWidget>(true);
		_depthOffsets = new int[_widgets.Length];
		int minDepth = int.MaxValue;
		foreach (UIWidget w in _widgets)
		{
			minDepth = System.Math.Min(minDepth, w.depth);
		}
		for (int i = 0; i < _widgets.Length; i++)
		{
			_depthOffsets[i] = _widgets[i].depth - minDepth;
		}
	}
}
