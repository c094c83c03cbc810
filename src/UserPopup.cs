// Popup showing one leaderboard user (Prefabs/UserPopup, opened by ScreenManager.CreateUserPopup): nickname,
// rank, tier, score, country and picture from the row's UserMetadata, a marker when the user is blocked,
// and one button that sends its message and closes the popup.
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shows one leaderboard user and offers at most one action button, and that button both sends the
/// caller's message and closes the popup.
/// </summary>
public class UserPopup : TTPopupBase
{
	public UILabel NameLabel;
	public UILabel RankLabel;
	public UILabel TierLabel;
	public UILabel ScoreLabel;
	public UILabel CountryLabel;
	public UITexture ProfilePicture;
	public GameObject BlockedObject;
	public GameObject ButtonOne;
	public GameObject CloseButton;
	public GameObject PopupContainer;

	private void Awake()
	{
		base.PopupInit(true);
	}

	private void Start()
	{
		PopupContainer.transform.localScale = Vector3.zero;
	}

	public void InitializeNewPopup(LeaderboardRow.UserMetadata user, bool allowClose, PopupButton button1, System.Action onPopupOpen, bool isBlocked)
	{
		NameLabel.text = user.nickName;
		SetText(RankLabel, user.rank > 0 ? "#" + user.rank : "-");
		SetText(TierLabel, user.tier > 0 ? (string)iLoc.T("Tier") + " " + user.tier : string.Empty);
		// The "#,0" format groups thousands, so a score of 1234567 shows as "1,234,567" with the
		// current culture's separator. A score of zero still shows "0", and only negative scores
		// show "-".
		SetText(ScoreLabel, user.score >= 0 ? user.score.ToString("#,0") : "-");
		SetText(CountryLabel, user.countryCode);

		// The picture is set only when the URL is already in the cache. Otherwise the texture
		// stays as it is in the prefab.
		if (ProfilePicture != null && !string.IsNullOrEmpty(user.profilePicUrl) && Helpers.instance != null
			&& Helpers.instance.ProfilePictureCache.ContainsKey(user.profilePicUrl))
		{
			ProfilePicture.mainTexture = Helpers.instance.ProfilePictureCache[user.profilePicUrl];
		}
		if (BlockedObject != null)
		{
			BlockedObject.SetActive(isBlocked);
		}
		if (CloseButton != null)
		{
			CloseButton.SetActive(allowClose);
		}

		// ButtonOne is hidden first, so when no button1 is passed the popup has no action button.
		ButtonOne.SetActive(false);
		if (button1 != null)
		{
			InitButton(ButtonOne, button1);
		}

		// The short delay lets the tween read its start scale after Start has shrunk the container
		// to zero.
		Tweener open = PopupContainer.transform.DOScale(1.0f, 0.3f).SetDelay(0.01f).SetEase(Ease.OutBack);
		if (onPopupOpen != null)
		{
			open.OnComplete(() => onPopupOpen());
		}
	}

	void InitButton(GameObject btnObj, PopupButton btnScript)
	{
		btnObj.SetActive(true);
		// This needs a child named "Label" with a UILabel on it.
		btnObj.transform.FindChild("Label").GetComponent<UILabel>().text = btnScript.ButtonLabel;
		UIButtonMessage message = btnObj.GetComponent<UIButtonMessage>();
		message.functionName = btnScript.ButtonCallback;
		message.target = btnScript.ButtonCallbackObject;

		// A second UIButtonMessage is added so that one click both sends the caller's message and
		// calls OnCloseClicked on this popup.
		UIButtonMessage closeBtn = btnObj.AddComponent<UIButtonMessage>();
		closeBtn.functionName = "OnCloseClicked";
		closeBtn.target = gameObject;
	}

	void OnCloseClicked()
	{
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		PopupContainer.transform.DOScale(0.0f, 0.3f).SetEase(Ease.OutExpo).OnComplete(ClosePopup);
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
