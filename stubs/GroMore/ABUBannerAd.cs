// Stand-in for the GroMore ad SDK (ByteDance.Union): banner ads; the load succeeds on the next frame and the banner shows and is dismissed the frame after.
namespace ByteDance.Union
{
    public interface ABUBannerAdCallback
    {
        void OnBannerAdLoad(ABUBannerAd ad);
        void OnError(int code, string message);
        void OnWaterfallRitFillFail(string fillFailMessageInfo);
    }

    public interface ABUBannerAdInteractionCallback
    {
        void OnAdClicked();
        void OnAdDismiss();
        void OnAdShow();
    }

    public sealed class ABUBannerAd : ABUAd<ABUBannerAd>
    {
        private ABUBannerAd()
        {
        }

        /// <summary>
        /// A banner has no show call: it shows itself once loaded.
        /// </summary>
        public static void LoadBannerAd(ABUAdUnit adUnit, ABUBannerAdCallback callback, ABUBannerAdInteractionCallback interactionCallback)
        {
            slot.Load(adUnit, () =>
            {
                callback.OnBannerAdLoad(new ABUBannerAd());
                slot.Show(() =>
                {
                    interactionCallback.OnAdShow();
                    interactionCallback.OnAdDismiss();
                }, (code, message) => { });
            });
        }
    }
}
