using UnityEngine;

// One store item tile of the IAP screen: title, amount, icon and price; a tap asks to buy it.
public class IAPButtonComponent : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel AmountLabel;
	public UILabel PriceLabel;
	public UISprite Icon;

	private TTStoreItem _item;

	public void Initialize(TTStoreItem item, UIScrollView scrollView)
	{
		_item = item;
		name = item.productId;

		if (TitleLabel != null)
		{
			TitleLabel.text = iLoc.T(item.title);
		}
		if (AmountLabel != null)
		{
			int amount = item.premium > 0 ? item.premium : (item.cash > 0 ? item.cash : item.energy);
			AmountLabel.text = amount.ToString("#,##0");
		}
		if (Icon != null)
		{
			Icon.spriteName = item.sprite;
		}
		if (PriceLabel != null)
		{
			PriceLabel.text = ((double)item.costUsd / 100).ToString("N2");
			LocalizedPriceLabel localPrice = PriceLabel.GetComponent<LocalizedPriceLabel>();
			if (localPrice != null)
			{
				localPrice.productId = item.productId;
				localPrice.UpdateLabel();
			}
		}
	}

	void OnClick()
	{
		if (_item != null)
		{
			UIUtils.PunchScale(gameObject);
			ResourceManager.Instance.ConfirmPurchase(_item);
		}
	}
}
