/*
 * Loads a banner ad with the configured accepted image size. The load listener marks success and
 * calls Play at once. PlayUnit is empty, so that Play only logs, and display state comes from the
 * SDK's show, dismiss and click events routed into the base class.
 */
using UnityEngine;
using ByteDance.Union;

public sealed class GroMoreBanner : GroMoreAD<GroMoreBanner>
{
    public GroMoreBanner(string appId, Vector2Int viewSize) : base(appId, viewSize)
    {
        _loadListener = new LoadListener(this);
        _clickListener = new ClickListener(this);
    }

    protected override void LoadUnit()
    {
        // The banner request ignores _express and uses only the unit id and size.
        ABUBannerAd.LoadBannerAd(
            new ABUAdUnit.Builder()
            .SetCodeId(UnitId)
            .SetImageAcceptedSize(_size.x, _size.y)
            .Build(),
            _loadListener as ABUBannerAdCallback,
            _clickListener as ABUBannerAdInteractionCallback);
    }

    protected override void PlayUnit()
    {
    }

    private class LoadListener : GroMoreAdListener<GroMoreBanner>, ABUBannerAdCallback
    {
        public LoadListener(GroMoreBanner ad) : base(ad)
        {
        }

        public void OnBannerAdLoad(ABUBannerAd ad)
        {
            ADEntity._loadSuccess();
            // _loadSuccess has already set _isReady, so this Play passes its checks and reaches
            // the empty PlayUnit.
            ADEntity.Play();
        }

        public void OnError(int code, string message)
        {
            ADEntity._loadFail(nameof(OnError), code, message);
        }

        public void OnWaterfallRitFillFail(string fillFailMessageInfo)
        {
            // A waterfall fill failure is reported as a load failure with code -1.
            ADEntity._loadFail(nameof(OnWaterfallRitFillFail), -1, fillFailMessageInfo);
        }
    }

    private class ClickListener : GroMoreAdListener<GroMoreBanner>, ABUBannerAdInteractionCallback
    {
        public ClickListener(GroMoreBanner ad) : base(ad)
        {
        }

        public void OnAdClicked()
        {
            ADEntity._clicked();
        }

        public void OnAdDismiss()
        {
            ADEntity._close();
        }

        public void OnAdShow()
        {
            // Ecpm and network details are read from static SDK getters when the show is reported.
            ADEntity._playSuccess(ABUBannerAd.GetPreEcpm(), ABUBannerAd.GetAdNetworkRitId(), ABUBannerAd.GetAdRitInfoAdnName());
        }
    }
}
