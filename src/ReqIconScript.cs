/*
 * Shows one attribute requirement icon in one of three states (normal, recommended or required) by
 * toggling two marker objects and the target label; status holds the state name.
 */
using UnityEngine;

public class ReqIconScript : MonoBehaviour {
	public GameObject recommended;
	public GameObject required;
	public UILabel LabelAttrName;
	public UILabel LabelAttrVal;
	public UILabel TargetLabel;
	public string status = "";
	
	/// <summary>
	/// Target text colour for the recommended state; the required state uses white.
	/// </summary>
	private Color32 DarkText = new Color32(42,34,2,255);

	void Start () {
		// a state set before the first frame stays
		if (status == "") {
			recommended.SetActive(false);
			required.SetActive(false);
			status = "new";
		}
	}
	
	public void SetNormal() {
		gameObject.SetActive(true);
		recommended.SetActive(false);
		required.SetActive(false);
		status = "normal";
		if (TargetLabel != null) {
			TargetLabel.text = "";
		}
	}
	
	public void SetRecommended() {
		gameObject.SetActive(true);
		required.SetActive(false);
		recommended.SetActive(true);
		status = "recommended";
		if (TargetLabel != null) {
			TargetLabel.color = DarkText;
		}
	}
	
	public void SetRequired() {
		gameObject.SetActive(true);
		recommended.SetActive(false);
		required.SetActive(true);
		status = "required";
		if (TargetLabel != null) {
			TargetLabel.color = Color.white;
		}
	}
	
	public void SetData(string attrVal, string attrName, string targetVal = "") {
		LabelAttrVal.text = attrVal;
		// An empty name keeps the existing label text, while a null TargetLabel is skipped.
		if (attrName != string.Empty) {
			LabelAttrName.text = attrName;
		}
		if (TargetLabel != null) {
			TargetLabel.text = targetVal;
		}
	}
}
