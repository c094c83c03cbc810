/*
 * Shows a compact popup with only a body text and at most one button. Its container grows from
 * zero scale to full size over 0.3 seconds after a 0.01-second delay, and shrinks back before the
 * base class's ClosePopup runs.
 */
using UnityEngine;
using DG.Tweening;

public class PopupMiniScript : TTPopupBase
{
	public UILabel BodyLabel;
	public GameObject ButtonOne;
	public GameObject Scrim;
	public GameObject PopupContainer;

	private void Awake()
	{
		base.PopupInit(true);

		this.gameObject.SetActive(true);
		PopupContainer.transform.localScale = Vector3.zero;
	}

	public void InitializeNewPopup(LocalizedString body, PopupButton button1)
	{
		BodyLabel.text = body;

		ButtonOne.SetActive(false);

		if (button1 != null)
			InitButton(ButtonOne, button1);

		PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack).OnComplete(OnPopupShown);
	}

	void InitButton(GameObject btnObj, PopupButton btnScript)
	{
		btnObj.SetActive(true);
		UILabel buttonLabel = btnObj.transform.FindChild("Label").GetComponent<UILabel>();
		buttonLabel.text = btnScript.ButtonLabel;
		UIButtonMessage buttonOne = btnObj.GetComponent<UIButtonMessage>();
		buttonOne.functionName = btnScript.ButtonCallback;
		buttonOne.target = btnScript.ButtonCallbackObject;

		// Each button keeps its caller's message and also gets this added one targeting
		// OnCloseClicked, so any press both triggers the callback and closes the popup.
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
		PopupContainer.transform.DOScale(0.0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(ClosePopup);
	}

	void OnPopupShown()
	{
	}
}
