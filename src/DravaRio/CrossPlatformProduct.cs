/*
 * One store product as the game names it: the id the game buys it by, its Google Play and App Store ids and its
 * Unity IAP type. The SDK registers the Google Play id (it runs on Android).
 */
using UnityEngine.Purchasing;

namespace DravaRio
{
	public class CrossPlatformProduct
	{
		public string Id;
		public string GooglePlayId;
		public string AppStoreId;
		public ProductType Type;

		public CrossPlatformProduct(string id, string googlePlayId, string appStoreId, ProductType type)
		{
			Id = id;
			GooglePlayId = googlePlayId;
			AppStoreId = appStoreId;
			Type = type;
		}
	}
}
