/*
 * Shows a message-of-the-day popup from localization keys, translated through iLoc.T, with at most
 * one button. Unlike the sibling popups it derives from MonoBehaviour, and it removes itself by
 * destroying its own GameObject once the scale-out tween finishes.
 */
using UnityEngine;
using DG.Tweening;

public class PopupMOTDScript : MonoBehaviour
{
	public UILabel BodyLabel;
	public UILabel TitleLabel;
	public GameObject ButtonOne;
	public GameObject Scrim;
	public GameObject PopupContainer;
	public GameObject Object3D;

	private void Awake()
	{
		this.gameObject.SetActive(true);
		PopupContainer.transform.localScale = Vector3.zero;
		// The 3D object stays hidden until OnPopupShown runs at the end of the scale-in tween, so
		// it appears only over a full-size popup.
		Object3D.SetActive(false);
	}

	public void InitializeNewPopup(LocalizationKey title, LocalizationKey body, PopupButton button1)
	{
		TitleLabel.text = iLoc.T(title);
		BodyLabel.text = iLoc.T(body);

		ButtonOne.SetActive(false);

		if (button1 != null)
			InitButton(ButtonOne, button1);

		PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack).OnComplete(OnPopupShown);
	}

	void InitButton(GameObject btnObj, PopupButton btnScript)
	{
		btnObj.SetActive(true);
		UILabel buttonLabel = btnObj.transform.FindChild("Label").GetComponent<UILabel>();
		buttonLabel.text = iLoc.T(btnScript.ButtonLabel);
		UIButtonMessage buttonOne = btnObj.GetComponent<UIButtonMessage>();
		buttonOne.functionName = btnScript.ButtonCallback;
		buttonOne.target = btnScript.ButtonCallbackObject;

		// A second message component on the same button also closes this popup after the caller's
		// callback is sent.
		UIButtonMessage closeBtn = btnObj.AddComponent<UIButtonMessage>();
		closeBtn.functionName = "OnCloseClicked";
		closeBtn.target = this.gameObject;
	}

	void OnCloseClicked()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		PopupContainer.transform.DOScale(0.0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(OnPopupHidden);
	}

	void OnPopupShown()
	{
		Object3D.SetActive(true);
	}

	void OnPopupHidden()
	{
		Destroy(this.gameObject);
	}
}
