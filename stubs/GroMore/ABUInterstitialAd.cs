// Stand-in for the GroMore ad SDK (ByteDance.Union): interstitial ads; the load succeeds on the next frame, a show calls show then dismiss.
namespace ByteDance.Union
{
    public interface ABUInterstitialAdCallback
    {
        void OnError(int code, string message);
        void OnInterstitialAdLoad(object ad);
    }

    public interface ABUInterstitialAdInteractionCallback
    {
        void OnAdClicked();
        void OnAdDismiss();
        void OnAdShow();
        void OnAdShowFailed(int errcode, string errorMsg);
        void OnWaterfallRitFillFail(string fillFailMessageInfo);
    }

    public sealed class ABUInterstitialAd : ABUAd<ABUInterstitialAd>
    {
        private ABUInterstitialAd()
        {
        }

        public static void LoadInterstitialAd(ABUAdUnit adUnit, ABUInterstitialAdCallback callback)
        {
            slot.Load(adUnit, () =>
            {
                callback.OnInterstitialAdLoad(new ABUInterstitialAd());
            });
        }

        public static void ShowInteractionAd(ABUInterstitialAdInteractionCallback callback)
        {
            slot.Show(() =>
            {
                callback.OnAdShow();
                callback.OnAdDismiss();
            }, callback.OnAdShowFailed);
        }
    }
}
