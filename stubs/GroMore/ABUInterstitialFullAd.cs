// Stand-in for the GroMore ad SDK (ByteDance.Union): full-screen interstitial ads; load and cached on the next frame, a show calls show, video complete, then close.
namespace ByteDance.Union
{
    public interface ABUInterstitialFullAdCallback
    {
        void OnError(int code, string message);
        void OnInterstitialFullAdCached();
        void OnInterstitialFullAdLoad(object ad);
    }

    public interface ABUInterstitialFullAdInteractionCallback
    {
        void OnAdClicked();
        void OnAdClose();
        void OnAdShow();
        void OnAdShowFailed(int errcode, string errorMsg);
        void OnRewardVerify(bool rewardVerify, ABUAdapterRewardAdInfo rewardInfo);
        void OnSkippedVideo();
        void OnVideoComplete();
        void OnViewRenderFail(int code, string message);
        void OnWaterfallRitFillFail(string fillFailMessageInfo);
    }

    public sealed class ABUInterstitialFullAd : ABUAd<ABUInterstitialFullAd>
    {
        private ABUInterstitialFullAd()
        {
        }

        public static void LoadInterstitialFullAd(ABUAdUnit adUnit, ABUInterstitialFullAdCallback callback)
        {
            slot.Load(adUnit, () =>
            {
                callback.OnInterstitialFullAdLoad(new ABUInterstitialFullAd());
                callback.OnInterstitialFullAdCached();
            });
        }

        /// <summary>
        /// Not a reward ad, so no reward is verified.
        /// </summary>
        public static void ShowInteractionAd(ABUInterstitialFullAdInteractionCallback callback)
        {
            slot.Show(() =>
            {
                callback.OnAdShow();
                callback.OnVideoComplete();
                callback.OnAdClose();
            }, callback.OnAdShowFailed);
        }
    }
}
