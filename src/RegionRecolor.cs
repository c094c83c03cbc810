/*
 * Tints a widget with a region's colour, following either the current region or the viewed region
 * as UseCurrentViewRegion selects, and can halve its RGB. It subscribes to both region events in
 * Awake and unsubscribes in OnDestroy. It resyncs the colour on each enable.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class RegionRecolor : MonoBehaviour {

	private UIWidget _myWidget;
	private float _darkenAmount = 0.5f;

	public bool UseCurrentViewRegion = false;
	public bool Darken = false;

	void Awake () {
		_myWidget = GetComponent<UIWidget>();
		
		RegionDataManager.OnRegionChange += HandleOnRegionChange;
		RegionDataManager.OnViewRegionChange += HandleOnViewRegionChange;
	}

	void HandleOnRegionChange (int newRegion)
	{
		if (!UseCurrentViewRegion) {
			_myWidget.color = GetColorForRegion();
		}
	}

	void HandleOnViewRegionChange (int newViewRegion) {
		if (UseCurrentViewRegion) {
			_myWidget.color = GetColorForRegion(newViewRegion);
		}
	}

	void OnEnable () {
		if (_myWidget.color != GetColorForRegion()) {
			_myWidget.color = GetColorForRegion();
		}
	}

	void OnDestroy () {
		RegionDataManager.OnRegionChange -= HandleOnRegionChange;
		RegionDataManager.OnViewRegionChange -= HandleOnViewRegionChange;
	}

	private Color GetColorForRegion(int curRegion=-1) {
		// -1 means the region comes from the manager; an explicit region, such as an event's new
		// view region, is used as given.
		if (curRegion < 0 && RegionDataManager.Instance != null) {
			if (UseCurrentViewRegion) {
				curRegion = RegionDataManager.Instance.CUR_VIEWING_REGION;
			} else {
				curRegion = RegionDataManager.Instance.CUR_REGION;
			} 
		}			
		
		Color newColor = UIUtils.GetColorForRegion(curRegion);
		
		if (Darken) {
			// The three-argument Color sets alpha to 1; for example, (1, 0.6, 0.2) darkens to
			// (0.5, 0.3, 0.1).
			newColor = new Color(newColor.r * _darkenAmount, newColor.g * _darkenAmount, newColor.b * _darkenAmount);
		}
		
		return newColor;
	}
}
