using UnityEngine;
using DG.Tweening;

// One coin of a reward popup: on Animate it flies from the popup to the HUD's cash or premium icon
// (HUDScript "HudIconDooberTargets"), punches the icon and removes itself.
public class DooberLarge : MonoBehaviour
{
	public UISprite Icon;
	public float FlyTime = 0.6f;
	public float MaxDelay = 0.4f;

	private static bool _bundleToggle;

	public void Animate(CurrencyRewardIcon.RewardType type)
	{
		bool toPremium = type == CurrencyRewardIcon.RewardType.HORSESHOES;
		if (type == CurrencyRewardIcon.RewardType.BUNDLE)
		{
			// A bundle pays both currencies: its coins alternate between the two icons.
			_bundleToggle = !_bundleToggle;
			toPremium = _bundleToggle;
		}

		if (Icon != null)
		{
			Icon.spriteName = toPremium ? "Gold01" : "Cash01";
		}

		Transform target = null;
		if (HUDScript.Instance != null)
		{
			target = toPremium ? HUDScript.Instance.GoldIcon : HUDScript.Instance.CashIcon;
		}
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}

		gameObject.SetActive(true);
		transform.DOMove(target.position, FlyTime).SetDelay(Random.Range(0f, MaxDelay)).SetEase(Ease.InSine).OnComplete(() => OnArrived(target));
	}

	private void OnArrived(Transform target)
	{
		if (target != null)
		{
			UIUtils.PunchScale(target.gameObject, new Vector3(0.1f, 0.1f, 0.1f));
		}
		Destroy(gameObject);
	}
}
