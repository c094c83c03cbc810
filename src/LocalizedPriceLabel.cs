using UnityEngine;

// A label showing a store product's price in the store's local currency (when the store knows it;
// otherwise the label keeps the text it was given).
public class LocalizedPriceLabel : MonoBehaviour
{
	public string productId;

	public void UpdateLabel()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null || TTIAPManager.Instance == null)
		{
			return;
		}
		string price = TTIAPManager.Instance.GetLocalizedPriceString(productId);
		if (!string.IsNullOrEmpty(price))
		{
			label.text = price;
		}
	}
}
