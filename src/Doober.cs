using UnityEngine;
using DG.Tweening;

// HUD "decrease doober": when cash, premium or energy goes down, a copy of the currency icon
// drops off the HUD icon and fades out. Reset() hides it again.
public class Doober : MonoBehaviour
{
	public enum DooberType
	{
		CASH,
		GOLD,
		ENERGY
	}

	public UISprite Icon;
	public string CashSprite = "Cash01";
	public string GoldSprite = "Gold01";
	public string EnergySprite = "Energy01";
	public float DropDistance = 0.2f;
	public float Duration = 0.6f;

	private Tweener _fade;

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	public void DecreaseDoober(DooberType type, Vector3 worldPos)
	{
		Reset();
		gameObject.SetActive(true);
		transform.position = worldPos;

		if (Icon != null)
		{
			Icon.spriteName = (type == DooberType.CASH) ? CashSprite : (type == DooberType.GOLD) ? GoldSprite : EnergySprite;
			Icon.alpha = 1f;
			_fade = DOTween.To(() => Icon.alpha, x => Icon.alpha = x, 0f, Duration).SetEase(Ease.InSine);
		}

		transform.DOMove(worldPos - new Vector3(0f, DropDistance, 0f), Duration).SetEase(Ease.OutSine).OnComplete(Hide);
	}

	public void Reset()
	{
		transform.DOKill();
		if (_fade != null)
		{
			_fade.Kill(false);
			_fade = null;
		}
		Hide();
	}

	private void Hide()
	{
		if (Icon != null)
		{
			Icon.alpha = 1f;
		}
		gameObject.SetActive(false);
	}
}
