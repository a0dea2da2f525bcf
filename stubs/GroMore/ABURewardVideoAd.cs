// Stand-in for the GroMore ad SDK (ByteDance.Union): reward video ads; load and cached on the next frame, a show calls show, video complete, reward verify (verified), then close.
namespace ByteDance.Union
{
    public interface ABURewardVideoAdCallback
    {
        void OnError(int code, string message);
        void OnRewardVideoAdCached();
        void OnRewardVideoAdLoad(object ad);
    }

    public interface ABURewardAdInteractionCallback
    {
        void OnRewardVerify(bool rewardVerify, ABUAdapterRewardAdInfo rewardInfo);
        void OnAdClose();
        void OnAdShow();
        void OnAdShowFailed(int errcode, string errorMsg);
        void OnAdVideoBarClick();
        void OnRewardVerify(bool rewardVerify);
        void OnSkippedVideo();
        void OnVideoComplete();
        void OnVideoError(int errorCode, string errorMsg);
        void OnViewRenderFail(int code, string message);
        void OnWaterfallRitFillFail(string fillFailMessageInfo);
    }

    public sealed class ABURewardVideoAd : ABUAd<ABURewardVideoAd>
    {
        private ABURewardVideoAd()
        {
        }

        public static void LoadRewardVideoAd(ABUAdUnit adUnit, ABURewardVideoAdCallback callback)
        {
            slot.Load(adUnit, () =>
            {
                callback.OnRewardVideoAdLoad(new ABURewardVideoAd());
                callback.OnRewardVideoAdCached();
            });
        }

        /// <summary>
        /// The reward is the name and amount the loaded unit asked for.
        /// </summary>
        public static void ShowRewardVideoAd(ABURewardAdInteractionCallback callback)
        {
            slot.Show(() =>
            {
                callback.OnAdShow();
                callback.OnVideoComplete();
                callback.OnRewardVerify(true, slot.RewardInfo());
                callback.OnAdClose();
            }, callback.OnAdShowFailed);
        }
    }
}
