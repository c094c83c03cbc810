using UnityEngine;

// The "earn free currency" tile of the IAP screen: opens the Tapjoy offer wall of the screen's currency.
public class TapjoyButtonComponent : MonoBehaviour
{
	private string _iapCategory;

	public void Initialize(string iapCategory)
	{
		_iapCategory = iapCategory;
	}

	void OnClick()
	{
		if (TTOfferWallManager.Instance == null)
		{
			return;
		}
		if (AudioManager.instance != null)
		{
			AudioManager.instance.PlayButtonSound();
		}
		if (_iapCategory == "cash")
		{
			TTOfferWallManager.Instance.ShowCashOfferWall();
		}
		else
		{
			TTOfferWallManager.Instance.ShowPremiumOfferWall();
		}
	}
}
