/*
 * Loads and shows a splash ad. Before each load it registers user data with the SDK using the app
 * id and current unit id, then builds a request with the button type, download type, express flag
 * and express view size. Load timeouts and errors become load failures. Skip and close both end
 * the ad through the base close event.
 */
using UnityEngine;
using ByteDance.Union;

public sealed class GroMoreSplash : GroMoreAD<GroMoreSplash>
{
    /// <summary>
    /// Full-screen button type unless SetButtonType changes it.
    /// </summary>
    private ABUSplashButtonType _buttonType = ABUSplashButtonType.ABUSplashButtonTypeFullScreen;
    /// <summary>
    /// Holds the enum's default value unless SetPopType is called before Load.
    /// </summary>
    private ABUDownloadType _downloadType;

    public GroMoreSplash SetButtonType(ABUSplashButtonType type)
    {
        _buttonType = type;
        return this;
    }

    public GroMoreSplash SetPopType(ABUDownloadType type)
    {
        _downloadType = type;
        return this;
    }

    public GroMoreSplash(string appId, Vector2Int viewSize) : base(appId, viewSize)
    {
        _loadListener = new LoadListener(this);
        _clickListener = new ClickListener(this);
    }

    protected override void LoadUnit()
    {
        // The base Load has already stored the new UnitId, so this registration uses the unit
        // being loaded.
        ABUSplashAd.SetUserData(ABUAdnType.ABUAdnPangle, _appId, UnitId);
        ABUSplashAd.LoadSplashAd(
            new ABUAdUnit.Builder()
            .SetCodeId(UnitId)
            .setSplashButtonType(_buttonType)
            .setDownloadType(_downloadType)
            .SetExpressIfCan(_express)
            .SetExpressViewAcceptedSize(_size.x, _size.y)
            .Build(),
              _loadListener as ABUSplashAdListener,
            3);
    }

    protected override void PlayUnit()
    {
        ABUSplashAd.ShowSplashAd(_clickListener as ABUSplashAdInteractionListener);
    }

    private class LoadListener : GroMoreAdListener<GroMoreSplash>, ABUSplashAdListener
    {
        public LoadListener(GroMoreSplash ad) : base(ad)
        {
        }

        public void OnAdLoadTimeout()
        {
            // A timeout becomes a load failure with code -1 and an empty message.
            ADEntity._loadFail(nameof(OnAdLoadTimeout), -1, "");
        }

        public void OnError(int code, string message)
        {
            ADEntity._loadFail(nameof(OnError), code, message);
        }

        public void OnSplashAdLoad(ABUSplashAd ad)
        {
            ADEntity._loadSuccess();
        }
    }

    private class ClickListener : GroMoreAdListener<GroMoreSplash>, ABUSplashAdInteractionListener
    {
        public ClickListener(GroMoreSplash ad) : base(ad)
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
            ADEntity._playSuccess(ABUSplashAd.GetPreEcpm(), ABUSplashAd.GetAdNetworkRitId(), ABUSplashAd.GetAdRitInfoAdnName());
        }

        public void OnAdShowFailed(int errcode, string errorMsg)
        {
            ADEntity._playFail(nameof(OnAdShowFailed), errcode, errorMsg);
        }

        public void OnAdSkip()
        {
            // A skip is handled as a close: it clears all flags and raises OnClose.
            ADEntity._close();
        }

        public void OnAdTimeOver()
        {
            // Time-over only logs, and no base event is raised.
            MobileLog.Log("SplashAD[{0}] OnAdTimeOver.", ADEntity.UnitId);
        }

        public void OnWaterfallRitFillFail(string fillFailMessageInfo)
        {
            // Fill failures during showing are reported as play failures with code -1.
            ADEntity._playFail(nameof(OnWaterfallRitFillFail), -1, fillFailMessageInfo);
        }
    }
}
