/*
 * Shows a general popup with a title, body and up to two buttons, each of which closes the popup
 * as well as sending its caller's message. The container scales in after InitializeNewPopup is
 * called. When an onPopupOpen action is given, it runs only once the scale-in tween completes.
 * Closing shrinks the container before the base class's ClosePopup runs.
 */
using UnityEngine;
using DG.Tweening;

public class PopupScript : TTPopupBase
{
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public GameObject ButtonOne;
	public GameObject ButtonTwo;
	public GameObject CloseButton;
	public GameObject Scrim;
	public GameObject PopupContainer;

	private void Awake()
	{
		base.PopupInit(true);
	}

	private void Start()
	{
		this.gameObject.SetActive(true);
		// Zeroing happens in Start, which Unity runs after Awake and before the object's first
		// Update.
		PopupContainer.transform.localScale = Vector3.zero;
	}

	public void InitializeNewPopup(LocalizedString title, LocalizedString body, bool allowClose, PopupButton button1, PopupButton button2, System.Action onPopupOpen)
	{
		TitleLabel.text = title;
		BodyLabel.text = body;

		ButtonOne.SetActive(false);
		ButtonTwo.SetActive(false);

		_allowClose = allowClose;
		// The close button is only ever hidden here, so when allowClose is true its visibility is
		// whatever the prefab already has.
		if (!allowClose)
			CloseButton.SetActive(false);

		if (button1 != null)
			InitButton(ButtonOne, button1);

		if (button2 != null)
			InitButton(ButtonTwo, button2);

		if (onPopupOpen == null)
		{
			PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack);
		}
		else
		{
			TweenCallback callback = () =>
			{
				onPopupOpen();
			};
			
			PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack).OnComplete(callback);
		}
	}

	void InitButton(GameObject btnObj, PopupButton btnScript)
	{
		btnObj.SetActive (true);
		UILabel buttonLabel = btnObj.transform.FindChild ("Label").GetComponent<UILabel> ();
		buttonLabel.text = btnScript.ButtonLabel;
		UIButtonMessage buttonOne = btnObj.GetComponent<UIButtonMessage> ();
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

	void OnPopupShown()
	{
	}
}
