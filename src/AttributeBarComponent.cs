/*
 * Shows one attribute as a vertical bar that fills from empty toward its new value, with a marker
 * at the maximum and a "(+n)" gain label. SetData has to run before Animate because it stores the
 * values and ranges and resets the bar. The coroutine then maps those values to pixel heights
 * within BackingBar's height minus 5.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class AttributeBarComponent : MonoBehaviour {

	public UISprite BackingBar;
	public UISprite FillBar;	
	public UILabel AttribName;
	public UILabel AttribValue;
	public UILabel AttribGain;
	public UISprite Max;
	public GameObject MaxContainer;

	float _startAttrib;
	float _endAttrib;
	float _maxAttrib;
	float _rangeMin;
	float _rangeMax;

	// Use this for initialization
	void Start () {
	
	}

	public void SetData(float startAttr, float endAttr, float maxAttr, string attrName, float rangeMin, float rangeMax) {
		_startAttrib = startAttr;
		_endAttrib = endAttr;
		_maxAttrib = maxAttr;
		_rangeMin = rangeMin;
		_rangeMax = rangeMax;

		AttribValue.text = string.Empty;
		AttribName.text = iLoc.T (attrName);
		MaxContainer.SetActive(false);
		FillBar.height = 0;
	}

	public void Animate() {
		StartCoroutine(DoAnimation());
	}

	IEnumerator DoAnimation() {
		float endHeight = TTUtils.MapRange(_endAttrib, _rangeMin, _rangeMax, 0.0f, BackingBar.height - 5);
		float maxIconHeight = TTUtils.MapRange(_maxAttrib, _rangeMin, _rangeMax, 0.0f, BackingBar.height - 5);

		MaxContainer.SetActive(true);
		Max.transform.localPosition = new Vector3(Max.transform.localPosition.x, maxIconHeight + BackingBar.transform.localPosition.y, Max.transform.localPosition.z);

		float curHeight = 0.0f;
		ScreenManager.Instance.AnimateText(AttribValue, (int)_startAttrib, (int)_endAttrib, 1.0f, 0.0f);
		// Gain is floored, so 10.7 to 12.2 shows "(+1)" and any gain below 1 shows nothing.
		int gain = Mathf.FloorToInt(_endAttrib - _startAttrib);
		if (gain > 0) {
			AttribGain.text = "(+" + gain + ")";
		}
		else {
			AttribGain.text = string.Empty;
		}

		// Grows one pixel per frame until the height passes endHeight, so a 40-pixel target takes
		// 41 frames and ends at 41; the null checks end the loop once the object is destroyed.
		while (curHeight <= endHeight && gameObject != null && this != null) {
			curHeight++;
			FillBar.height = Mathf.FloorToInt(curHeight);
			yield return new WaitForEndOfFrame();
		}
	}
}
