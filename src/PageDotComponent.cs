/*
 * Shows which of ten tiers is selected, using a label and a row of dots, and can swap dots for
 * lock icons on locked regions. Pages change by arrows, which wrap between 10 and 1, or by
 * pressing and dragging sideways. While a drag is held, Update previews the dragged index, and the
 * release commits it. Committed changes are sent through the static OnPageChanged event.
 */
using UnityEngine;
using DG.Tweening;

public class PageDotComponent : MonoBehaviour {

	public delegate void PageChangeHandler(int idx);
	/// <summary>
	/// The event is static, so every subscriber hears page changes from any instance.
	/// </summary>
	public static event PageChangeHandler OnPageChanged;
	public static void RaisePageChanged(int idx) {
		if (OnPageChanged != null) {
			OnPageChanged(idx);
		}
	}

	public UISprite[] PageDots;
	public UILabel PageLabel;
	public GameObject LeftArrow;
	public GameObject RightArrow;

	public int _curIndex = 0;
	public int _possibleIndex = 0;
	private bool _isBeingPressed = false;
	private Vector3 _pressTouchPos;
	private int _dragAmount = 0;

	public bool useLockSprites = false;
	private string _dotSpriteName = "64px_circle";
	private string _lockSpriteName = "lockSmall";

	void Start () {
		UpdateLockIcons();
	}

	void Update () {
		if (_isBeingPressed) {
			float curXDif = _pressTouchPos.x - UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition).x;
			// The world-space drag is scaled by 10 and negated. For example, a drag of 0.3 units
			// to the right makes curXDif -0.3 and _dragAmount +3.
			_dragAmount = -Mathf.RoundToInt(curXDif * 10f);
			UpdateDotsFromDragging();
		}
	}

	public void UpdateDotsFromDragging () {
		// The preview passes saveChanges false so _curIndex stays at the drag origin; for example,
		// from 8 a drag of +5 clamps to 10.
		_possibleIndex = Mathf.Clamp(_curIndex + _dragAmount, 1, 10);
		SetPageIndex(_possibleIndex, false);
	}

	public void SetPageIndex(int index, bool saveChanges = true) {
		if (saveChanges) {
			_curIndex = index;
		}

		if (!useLockSprites) {
			PageLabel.text = iLoc.T("tier", null).ToUpper() + " " + index.ToString() + "/10" + " - " + iLoc.T(TTCountry.GetCountryFromRegion(index).ToString(), null).ToUpper();
		} else {
			PageLabel.text = iLoc.T("tier", null).ToUpper() + " " + index.ToString();
		}				

		// index is 1-based, so dot index-1 is highlighted; an index outside the dot range updates
		// only the label.
		if (index > 0 && index < PageDots.Length+1) {
			for (int i=0; i < PageDots.Length; i++) {
				UISprite curDot = PageDots[i];
				// Lock dots get larger sizes than plain dots; in both kinds the selected dot shows
				// at full alpha and the rest at half.
				if (curDot.spriteName == _lockSpriteName && useLockSprites) {
					if (i == (index - 1)) {
						curDot.width = 64;
						curDot.height = 30;
						curDot.alpha = 1f;
					} else {
						curDot.width = 45;
						curDot.height = 21;
						curDot.alpha = 0.5f;
					}
				} else {
					if (i == (index - 1)) {
						curDot.width = 18;
						curDot.height = 18;
						curDot.alpha = 1f;
					} else {
						curDot.width = 12;
						curDot.height = 12;
						curDot.alpha = 0.5f;
					}
				}				
			}
		}
	}

	public void UpdateLockIcons() {
		if (!useLockSprites) return;

		for (int i=0; i < PageDots.Length; i++) {
			UISprite curDot = PageDots[i];
			
			if (RegionDataManager.Instance != null) {
				if (RegionDataManager.Instance.GetIsRegionLocked(i+1)) {				
					curDot.spriteName = _lockSpriteName;
					curDot.transform.localPosition = new Vector3(curDot.transform.localPosition.x, -12.0f, curDot.transform.localPosition.z);
				} else {
					curDot.spriteName = _dotSpriteName;
					curDot.transform.localPosition = new Vector3(curDot.transform.localPosition.x, -14.0f, curDot.transform.localPosition.z);
				}
			}
		}

		// Reapplies the saved index so each dot gets the sizes that match its new sprite.
		SetPageIndex(_curIndex, true);
	}

	public void OnContainerPress() {
		if (!_isBeingPressed) {
			_isBeingPressed = true;
			_pressTouchPos = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
			LeftArrow.SetActive(true);
			RightArrow.SetActive (true);
		}
	}

	public void OnContainerRelease() {
		LeftArrow.SetActive(false);
		RightArrow.SetActive (false);
		_isBeingPressed = false;
		// A release that leaves the index unchanged raises no event.
		if (_curIndex != _possibleIndex) {
			SetPageIndex(_possibleIndex);
			RaisePageChanged(_curIndex);
		}
	}

	public void IncrementPage() {
		_curIndex++;
		if (_curIndex > 10) {
			_curIndex = 1;
		}
		SetPageIndex(_curIndex);
		RaisePageChanged(_curIndex);
	}

	public void DecrementPage() {
		_curIndex--;
		if (_curIndex < 1) {
			_curIndex = 10;
		}
		SetPageIndex(_curIndex);
		RaisePageChanged(_curIndex);
	}
}
