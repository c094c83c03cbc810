// Stand-in for the rewarded-video and interstitial ad network behind DravaRioSDK (config ads.supersonic.app_key).
// Init needs an app key; content is then always available, a show opens, plays, rewards and closes at once.
namespace Ads
{
    public interface IAdListener
    {
        void OnRewardedVideoInitSuccess();
        void OnRewardedVideoInitFailed(int code, string description);
        void OnRewardedVideoAvailabilityChanged(bool available);
        void OnRewardedVideoOpened();
        void OnRewardedVideoStarted();
        void OnRewardedVideoEnded();
        void OnRewardedVideoRewarded(string placement, string rewardName, int rewardAmount);
        void OnRewardedVideoClosed();
        void OnInterstitialInitSuccess();
        void OnInterstitialInitFailed(int code, string description);
        void OnInterstitialReady();
        void OnInterstitialLoadFailed(int code, string description);
        void OnInterstitialOpened();
        void OnInterstitialShowSucceeded();
        void OnInterstitialShowFailed(int code, string description);
        void OnInterstitialClosed();
    }

    public static class AdNetwork
    {
        public const string Placement = "DefaultRewardedVideo", RewardName = "Virtual Item";
        public const int RewardAmount = 1;
        static IAdListener listener;
        static bool videoReady, interstitialInit, interstitialReady;

        public static void SetListener(IAdListener l) { listener = l; }

        public static void InitRewardedVideo(string appKey, string userId)
        {
            if (string.IsNullOrEmpty(appKey)) { listener.OnRewardedVideoInitFailed(501, "Missing app key"); return; }
            listener.OnRewardedVideoInitSuccess();
            videoReady = true;
            listener.OnRewardedVideoAvailabilityChanged(true);
        }

        public static bool IsRewardedVideoAvailable() { return videoReady; }

        /// <summary>
        /// No availability check is made here, so a show before a successful InitRewardedVideo
        /// still sends the reward, and availability stays true afterwards. A real network does not
        /// show a video it has not loaded.
        /// </summary>
        public static void ShowRewardedVideo()
        {
            listener.OnRewardedVideoOpened();
            listener.OnRewardedVideoStarted();
            listener.OnRewardedVideoEnded();
            listener.OnRewardedVideoRewarded(Placement, RewardName, RewardAmount);
            listener.OnRewardedVideoClosed();
        }

        public static void InitInterstitial(string appKey, string userId)
        {
            if (string.IsNullOrEmpty(appKey)) { listener.OnInterstitialInitFailed(501, "Missing app key"); return; }
            interstitialInit = true;
            listener.OnInterstitialInitSuccess();
        }

        public static void LoadInterstitial()
        {
            if (!interstitialInit) { listener.OnInterstitialLoadFailed(508, "Interstitial not initialized"); return; }
            interstitialReady = true;
            listener.OnInterstitialReady();
        }

        public static bool IsInterstitialReady() { return interstitialReady; }

        public static void ShowInterstitial()
        {
            if (!interstitialReady) { listener.OnInterstitialShowFailed(509, "No interstitial loaded"); return; }
            interstitialReady = false;
            listener.OnInterstitialOpened();
            listener.OnInterstitialShowSucceeded();
            listener.OnInterstitialClosed();
        }
    }
}
