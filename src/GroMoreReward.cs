/*
 * Loads and shows a rewarded video ad. LoadUnit copies the user id, reward name, amount and extra
 * data into the request, so SetRewardInfo must be called before Load. Readiness is signalled on
 * the cached event. The show listener turns show, close, click, failures and verified rewards into
 * the base class events. The reward reaches the caller's OnReward callback with the SDK reward
 * info as Data.
 */
using UnityEngine;
using ByteDance.Union;

public class GroMoreReward : GroMoreAD<GroMoreReward>
{
    /// <summary>
    /// These stay null or 0 until SetRewardInfo is called, and are passed to the SDK as they are.
    /// </summary>
    private string _rewardName;
    private int _rewardCount;
    private string _userId;
    private string _extra;

    public GroMoreReward(string appId, Vector2Int viewSize) : base(appId, viewSize)
    {
        _loadListener = new LoadListener(this);
        _clickListener = new ClickListener(this);
    }

    /// <summary>
    /// Returns void, unlike the other setters, so it cannot sit inside a fluent chain.
    /// </summary>
    public void SetRewardInfo(string userId, string rewardName, int rewardCount, string extra)
    {
        _userId = userId;
        _rewardName = rewardName;
        _rewardCount = rewardCount;
        _extra = extra;
    }

    protected override void LoadUnit()
    {
        ABURewardVideoAd.LoadRewardVideoAd(
            new ABUAdUnit.Builder()
            .SetCodeId(UnitId)
            .SetImageAcceptedSize(_size.x, _size.y)
            .SetRewardName(_rewardName)
            .SetRewardAmount(_rewardCount)
            .SetUserID(_userId)
            .SetMediaExtra(_extra)
            .SetExpressIfCan(_express)
            .SetTTVideoOption(ABUAdUnit.getRewardVideoTTVideoOption(true))
            .Build(),
            _loadListener as ABURewardVideoAdCallback);
    }

    protected override void PlayUnit()
    {
        // Called by the base Play only after _loadSuccess, which this class raises on the cached
        // event.
        ABURewardVideoAd.ShowRewardVideoAd(_clickListener as ABURewardAdInteractionCallback);
    }

    private class LoadListener : GroMoreAdListener<GroMoreReward>, ABURewardVideoAdCallback
    {
        public LoadListener(GroMoreReward ad) : base(ad)
        {
        }

        public void OnError(int code, string message)
        {
            ADEntity._loadFail(nameof(OnError), code, message);
        }

        public void OnRewardVideoAdCached()
        {
            // Cached, not loaded, is what marks the unit ready to play.
            ADEntity._loadSuccess();
        }

        public void OnRewardVideoAdLoad(object ad)
        {
            // The load event only logs.
            MobileLog.Log("RewardAD[{0}] OnRewardVideoAdLoad.", ADEntity.UnitId);
        }
    }

    private class ClickListener : GroMoreAdListener<GroMoreReward>, ABURewardAdInteractionCallback
    {
        public ClickListener(GroMoreReward ad) : base(ad)
        {
        }

        public void OnRewardVerify(bool rewardVerify, ABUAdapterRewardAdInfo rewardInfo)
        {
            // Only this overload, with reward info, raises OnReward, and only for a verified reward;
            // the bool-only overload just logs.
            if (rewardVerify)
            {
                ADEntity._rewarded(rewardInfo);
            }
        }

        public void OnAdClose()
        {
            ADEntity._close();
        }

        public void OnAdShow()
        {
            ADEntity._playSuccess(ABURewardVideoAd.GetPreEcpm(), ABURewardVideoAd.GetAdNetworkRitId(), ABURewardVideoAd.GetAdRitInfoAdnName());
        }

        public void OnAdShowFailed(int errcode, string errorMsg)
        {
            ADEntity._playFail(nameof(OnAdShowFailed), errcode, errorMsg);
        }

        public void OnAdVideoBarClick()
        {
            // A tap on the video bar is reported as a click.
            ADEntity._clicked();
        }

        public void OnRewardVerify(bool rewardVerify)
        {
            MobileLog.Log("RewardAD[{0}] OnRewardVerify.", ADEntity.UnitId);
        }

        public void OnSkippedVideo()
        {
            // The ad still shows after a skip and OnAdClose follows, so nothing is raised from here.
        }

        public void OnVideoComplete()
        {
            // Completion only logs; the reward arrives through OnRewardVerify.
            MobileLog.Log("RewardAD[{0}] OnVideoComplete.", ADEntity.UnitId);
        }

        public void OnVideoError(int errorCode, string errorMsg)
        {
            // A video error during playback counts as a play failure and clears all flags.
            ADEntity._playFail(nameof(OnVideoError), errorCode, errorMsg);
        }

        public void OnViewRenderFail(int code, string message)
        {
            ADEntity._playFail(nameof(OnViewRenderFail), code, message);
        }

        public void OnWaterfallRitFillFail(string fillFailMessageInfo)
        {
            // Fill failures during showing are reported as play failures with code -1.
            ADEntity._playFail(nameof(OnWaterfallRitFillFail), -1, fillFailMessageInfo);
        }
    }
}
