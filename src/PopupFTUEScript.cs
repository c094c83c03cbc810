/*
 * Shows a first-time-user popup with a title, body and at most one visible action button. Awake
 * zeroes the container scale so that InitializeNewPopup's tween grows it to full size. Any wired
 * button closes the popup through OnCloseClicked, which shrinks the container before the base
 * class's ClosePopup runs.
 */
using UnityEngine;
using DG.Tweening;

public class PopupFTUEScript : TTPopupBase
{

	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public GameObject ButtonOne;
	public GameObject Scrim;
	public GameObject PopupContainer;
	public GameObject CloseButton;
	public GameObject FbButton;
	private void Awake()
	{
		base.PopupInit(true);

		this.gameObject.SetActive(true);
		PopupContainer.transform.localScale = Vector3.zero;
	}

	public void InitializeNewPopup(LocalizedString title, LocalizedString body, PopupButton button1, bool allowClose = false, bool showFbConnectButton = false)
	{
		TitleLabel.text = title;
		BodyLabel.text = body;

		// Both buttons start hidden. When showFbConnectButton is true it takes priority and
		// button1 is ignored, so at most one of them is shown.
		ButtonOne.SetActive(false);
		FbButton.SetActive(false);
		if (showFbConnectButton)
		{
			FbButton.SetActive(true);
			// This added message component sends OnCloseClicked to this popup, so pressing the
			// button only closes it.
			UIButtonMessage fbstart = FbButton.AddComponent<UIButtonMessage>();
			fbstart.functionName = "OnCloseClicked";
			fbstart.target = this.gameObject;
		}
		else if (button1 != null)
			InitButton(ButtonOne, button1);

		_allowClose = allowClose;
		if (allowClose)
			CloseButton.SetActive(true);
		else
			CloseButton.SetActive(false);

		PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack);
	}

	void InitButton(GameObject btnObj, PopupButton btnScript)
	{
		btnObj.SetActive(true);
		UILabel buttonLabel = btnObj.transform.FindChild("Label").GetComponent<UILabel>();
		buttonLabel.text = btnScript.ButtonLabel;
		UIButtonMessage buttonOne = btnObj.GetComponent<UIButtonMessage>();
		buttonOne.functionName = btnScript.ButtonCallback;
		buttonOne.target = btnScript.ButtonCallbackObject;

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
}
