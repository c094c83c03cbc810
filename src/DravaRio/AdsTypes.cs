/*
 * What the SDK's ad events carry: an ad network error (code and text) and a rewarded placement with its reward.
 */
namespace DravaRio
{
	public class AdsError
	{
		public int ErrorCode;
		public string Description;
	}

	public class AdsPlacement
	{
		public string PlacementName;
		public string RewardName;
		public int RewardAmount;
	}
}
