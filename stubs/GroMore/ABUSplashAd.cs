// Stand-in for the GroMore ad SDK (ByteDance.Union): splash ads; the load succeeds on the next frame, a show calls show then close.
namespace ByteDance.Union
{
    public interface ABUSplashAdListener
    {
        void OnAdLoadTimeout();
        void OnError(int code, string message);
        void OnSplashAdLoad(ABUSplashAd ad);
    }

    public interface ABUSplashAdInteractionListener
    {
        void OnAdClicked();
        void OnAdClose();
        void OnAdShow();
        void OnAdShowFailed(int errcode, string errorMsg);
        void OnAdSkip();
        void OnAdTimeOver();
        void OnWaterfallRitFillFail(string fillFailMessageInfo);
    }

    public sealed class ABUSplashAd : ABUAd<ABUSplashAd>
    {
        private ABUSplashAd()
        {
        }

        /// <summary>
        /// The fallback network's app and unit; nothing is requested from it here.
        /// </summary>
        public static void SetUserData(ABUAdnType adnType, string appId, string ritId)
        {
        }

        /// <summary>
        /// The timeout is not used: the load never waits on a network.
        /// </summary>
        public static void LoadSplashAd(ABUAdUnit adUnit, ABUSplashAdListener listener, int timeout)
        {
            slot.Load(adUnit, () =>
            {
                listener.OnSplashAdLoad(new ABUSplashAd());
            });
        }

        public static void ShowSplashAd(ABUSplashAdInteractionListener listener)
        {
            slot.Show(() =>
            {
                listener.OnAdShow();
                listener.OnAdClose();
            }, listener.OnAdShowFailed);
        }
    }
}
