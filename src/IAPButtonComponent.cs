/*
 * Initialize fills the tile once from a TTStoreItem and keeps that item, so a later click can hand
 * it to ResourceManager.ConfirmPurchase. Until Initialize has run, a click does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// One store item tile of the IAP screen: title, what the item holds, icon and price; a tap asks to buy it.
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
		// The tile's GameObject is named after the product id.
		name = item.productId;

		if (TitleLabel != null)
		{
			TitleLabel.text = iLoc.T(item.title);
		}
		if (AmountLabel != null)
		{
			List<string> amounts = new List<string>();
			if (item.premium > 0) amounts.Add(item.premium.ToString("#,##0") + " " + iLoc.T("HORSESHOES"));
			if (item.cash > 0) amounts.Add(item.cash.ToString("#,##0") + " " + iLoc.T("CASH"));
			if (item.energy > 0) amounts.Add(item.energy.ToString("#,##0") + " " + iLoc.T("ENERGY"));
			// Only amounts above zero are joined. For example, premium 1200 and cash 5000 give
			// "1,200 HORSESHOES + 5,000 CASH" with the words translated. If every amount is zero,
			// the label is left empty.
			AmountLabel.text = string.Join(" + ", amounts);
		}
		if (Icon != null)
		{
			Icon.spriteName = item.sprite;
		}
		if (PriceLabel != null)
		{
			// costUsd is in cents, so 499 shows as "4.99" in the current culture's N2 format. A
			// LocalizedPriceLabel on the same object replaces this text when the store has a local
			// price string.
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
