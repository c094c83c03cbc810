/*
 * OnBoxClicked works as a two-step latch on _isOpen and _isClosing. The first call opens the box,
 * the second asks the parent popup to close, and any later call does nothing. OpenBox reads
 * _rewards only once, so SetRewards has to be called before the box opens.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// The opening of a mystery box inside PopupMysteryBox. The first tap (or the popup's own timer)
// opens the box: the rewards are granted through the popup and shown. The next tap closes the popup.
public class MysteryBoxPresentation : MonoBehaviour
{
	public PopupMysteryBoxScript ParentPopup;

	public GameObject ClosedBox;
	public GameObject RewardsContainer;
	public UISprite[] RewardIcons;
	public UILabel[] RewardLabels;

	private List<CollectibleReward> _rewards = new List<CollectibleReward>();
	private bool _isOpen;
	private bool _isClosing;

	void Awake()
	{
		if (RewardsContainer != null)
		{
			// Only the closed box is visible until OpenBox shows the rewards.
			RewardsContainer.SetActive(false);
		}
	}

	public void SetRewards(List<CollectibleReward> rewards)
	{
		// A null argument becomes an empty list, so OpenBox then hides every slot.
		_rewards = rewards ?? new List<CollectibleReward>();
	}

	public void OnBoxClicked()
	{
		if (!_isOpen)
		{
			OpenBox();
		}
		else if (!_isClosing)
		{
			_isClosing = true;
			if (ParentPopup != null)
			{
				ParentPopup.OnCloseClicked();
			}
		}
	}

	private void OpenBox()
	{
		// Set first, so any later call goes to the closing branch instead of opening again.
		_isOpen = true;

		if (ParentPopup != null)
		{
			ParentPopup.ConsumeMysteryBox();
		}

		if (ClosedBox != null)
		{
			ClosedBox.SetActive(false);
		}
		if (RewardsContainer != null)
		{
			RewardsContainer.SetActive(true);
			RewardsContainer.transform.localScale = Vector3.zero;
			// The rewards grow from zero to full size over 0.3 seconds, overshooting slightly
			// (OutBack).
			RewardsContainer.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		}

		// The loop runs over the longer array. For example, with 3 labels, 2 icons and 1 reward,
		// slot 0 is shown, slots 1 and 2 are hidden, and the length check skips index 2 for the
		// icons.
		for (int i = 0; i < Count(RewardLabels, RewardIcons); i++)
		{
			bool hasReward = i < _rewards.Count;
			if (RewardLabels != null && i < RewardLabels.Length && RewardLabels[i] != null)
			{
				RewardLabels[i].gameObject.SetActive(hasReward);
				if (hasReward)
				{
					RewardLabels[i].text = _rewards[i].Amount.ToString("#,##0");
				}
			}
			if (RewardIcons != null && i < RewardIcons.Length && RewardIcons[i] != null)
			{
				RewardIcons[i].gameObject.SetActive(hasReward);
				// A reward without an Item keeps its icon visible with the sprite that was already
				// set.
				if (hasReward && _rewards[i].Item != null)
				{
					RewardIcons[i].spriteName = _rewards[i].Item.SpriteName;
				}
			}
		}
	}

	private static int Count(UILabel[] labels, UISprite[] icons)
	{
		return Mathf.Max(labels != null ? labels.Length : 0, icons != null ? icons.Length : 0);
	}
}
