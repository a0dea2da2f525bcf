/*
 * Loads and shows interstitial ads through one of two SDK paths, regular or full-screen, chosen by
 * _fullScreen. Both paths share one unit configuration driven by size and _express. Each path has
 * its own load and interaction listeners, which feed the base class's load, play, click, close and
 * reward events. LoadUnit and PlayUnit each read _fullScreen, so it must be set before Load and
 * left unchanged until the ad is shown.
 */
using UnityEngine;
using ByteDance.Union;

public sealed class GroMoreInterstitial : GroMoreAD<GroMoreInterstitial>
{
    /// <summary>
    /// False selects the regular interstitial path.
    /// </summary>
    private bool _fullScreen = false;
    /// <summary>
    /// The base class holds only one listener pair, so the full-screen path keeps its own pair
    /// here.
    /// </summary>
    private GroMoreAdListener<GroMoreInterstitial> _loadFullListener;
    private GroMoreAdListener<GroMoreInterstitial> _clickFullListener;

    public GroMoreInterstitial SetFullScreen(bool fullScreen)
    {
        _fullScreen = fullScreen;
        return this;
    }

    public GroMoreInterstitial(string appId, Vector2Int viewSize) : base(appId, viewSize)
    {
        _loadListener = new LoadListener(this);
        _clickListener = new ClickListener(this);
        _loadFullListener = new LoadFullListener(this);
        _clickFullListener = new ClickFullListener(this);
    }

    protected override void LoadUnit()
    {
        // _express switches three settings together: express rendering, the video option and the
        // GDT express option.
        var unit = new ABUAdUnit.Builder()
            .SetCodeId(UnitId)
            .SetImageAcceptedSize(_size.x, _size.y)
            .SetExpressIfCan(_express)
            .SetTTVideoOption(ABUAdUnit.getFullVideoOrFeedTTVideoOption(_express, false))
            .SetUseExpress2IfCanForGDT(_express)
            .Build();
        if (_fullScreen == true)
        {
            ABUInterstitialFullAd.LoadInterstitialFullAd(unit, _loadFullListener as ABUInterstitialFullAdCallback);
        }
        else
        {
            ABUInterstitialAd.LoadInterstitialAd(unit, _loadListener as ABUInterstitialAdCallback);
        }
    }

    /// <summary>
    /// This shows whichever type _fullScreen names now. Toggling it after Load would ask the SDK to
    /// show a type that was never loaded.
    /// </summary>
    protected override void PlayUnit()
    {
        if (_fullScreen == true)
        {
            ABUInterstitialFullAd.ShowInteractionAd(_clickFullListener as ABUInterstitialFullAdInteractionCallback);
        }
        else
        {
            ABUInterstitialAd.ShowInteractionAd(_clickListener as ABUInterstitialAdInteractionCallback);
        }
    }

    private class LoadListener : GroMoreAdListener<GroMoreInterstitial>, ABUInterstitialAdCallback
    {
        public LoadListener(GroMoreInterstitial ad) : base(ad)
        {
        }

        public void OnError(int code, string message)
        {
            ADEntity._loadFail(nameof(OnError), code, message);
        }

        /// <summary>
        /// For the regular path, the load event itself means ready.
        /// </summary>
        public void OnInterstitialAdLoad(object ad)
        {
            ADEntity._loadSuccess();
        }
    }

    private class LoadFullListener : GroMoreAdListener<GroMoreInterstitial>, ABUInterstitialFullAdCallback
    {
        public LoadFullListener(GroMoreInterstitial ad) : base(ad)
        {
        }

        public void OnError(int code, string message)
        {
            ADEntity._loadFail(nameof(OnError), code, message);
        }

        /// <summary>
        /// For the full-screen path, readiness waits for the cached event.
        /// </summary>
        public void OnInterstitialFullAdCached()
        {
            ADEntity._loadSuccess();
        }

        public void OnInterstitialFullAdLoad(object ad)
        {
            // The load event only logs; success is left to the cached event.
            MobileLog.Log("InterstitialFullAD[{0}] OnInterstitialFullAdLoad.", ADEntity.UnitId);
        }
    }

    private class ClickListener : GroMoreAdListener<GroMoreInterstitial>, ABUInterstitialAdInteractionCallback
    {
        public ClickListener(GroMoreInterstitial ad) : base(ad)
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
            ADEntity._playSuccess(ABUInterstitialAd.GetPreEcpm(), ABUInterstitialAd.GetAdNetworkRitId(), ABUInterstitialAd.GetAdRitInfoAdnName());
        }

        public void OnAdShowFailed(int errcode, string errorMsg)
        {
            ADEntity._playFail(nameof(OnAdShowFailed), errcode, errorMsg);
        }

        public void OnWaterfallRitFillFail(string fillFailMessageInfo)
        {
            // Fill failures during showing are reported as play failures with code -1.
            ADEntity._playFail(nameof(OnWaterfallRitFillFail), -1, fillFailMessageInfo);
        }
    }

    private class ClickFullListener : GroMoreAdListener<GroMoreInterstitial>, ABUInterstitialFullAdInteractionCallback
    {
        public ClickFullListener(GroMoreInterstitial ad) : base(ad)
        {
        }

        public void OnAdClicked()
        {
            ADEntity._clicked();
        }

        public void OnAdClose()
        {
            ADEntity._close();
        }

        public void OnAdShow()
        {
            ADEntity._playSuccess(ABUInterstitialFullAd.GetPreEcpm(), ABUInterstitialFullAd.GetAdNetworkRitId(), ABUInterstitialFullAd.GetAdRitInfoAdnName());
        }

        public void OnAdShowFailed(int errcode, string errorMsg)
        {
            ADEntity._playFail(nameof(OnAdShowFailed), errcode, errorMsg);
        }

        public void OnRewardVerify(bool rewardVerify, ABUAdapterRewardAdInfo rewardInfo)
        {
            // Only a verified reward reaches OnReward.
            if (rewardVerify)
            {
                ADEntity._rewarded(rewardInfo);
            }
        }

        public void OnSkippedVideo()
        {
            // The ad still shows after a skip and OnAdClose follows, so nothing is raised from here.
        }

        public void OnVideoComplete()
        {
            // Completion only logs; the close event ends the ad.
            MobileLog.Log("InterstitialAD[{0}] OnVideoComplete.", ADEntity.UnitId);
        }

        public void OnViewRenderFail(int code, string message)
        {
            // A render failure is treated as a failed play and resets all flags.
            ADEntity._playFail(nameof(OnViewRenderFail), code, message);
        }

        public void OnWaterfallRitFillFail(string fillFailMessageInfo)
        {
            ADEntity._playFail(nameof(OnWaterfallRitFillFail), -1, fillFailMessageInfo);
        }
    }
}
