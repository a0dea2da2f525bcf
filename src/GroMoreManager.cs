/*
 * Singleton facade over four default ad objects built from GroMoreConfig. Each load or play method
 * runs through overload chains that resolve a unit ID and end in the ad object's Load, LoadAndPlay
 * or Play, then return that object so callers can chain callbacks. Overloads without an index or
 * unit ID pass -1, which GetUnitId turns into a random configured unit; an int picks a configured
 * entry, and a string is used as is. Reward loads first store the reward details and AdUserId on
 * the ad. CreateDefaultAD can run again to rebuild all defaults after the config changes.
 */
using UnityEngine;

using ByteDance.Union;

public class GroMoreManager
{

    #region 默认广告配置
    /// <summary>
    /// Replaced whenever CreateDefaultAD runs; the parameterless methods read the current value,
    /// while references taken earlier keep pointing at the previous objects.
    /// </summary>
    public GroMoreSplash DefaultSplash;
    public GroMoreBanner DefaultBanner;
    public GroMoreInterstitial DefaultInterstital;
    public GroMoreReward DefaultReward;
    #endregion


    #region 广告配置
    /// <summary>
    /// Set in CreateDefaultAD and read by every cfgIndex overload to resolve a unit ID.
    /// </summary>
    GroMoreConfig _cfg;
    #endregion


    #region 单例
    /// <summary>
    /// Passed to SetRewardInfo on each reward load, so set it before loading a reward ad.
    /// </summary>
    public string AdUserId { get; set; } = "DefaultUser";
    private static GroMoreManager _instance;
    public static GroMoreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The constructor builds the default ads, so the first access to Instance already
                // reads GroMoreConfig.
                _instance = new GroMoreManager();
            }

            return _instance;
        }
    }

    #endregion


    #region 接入方法
    #region 实例化
    private GroMoreManager()
    { 
        CreateDefaultAD();
    }

    public void CreateDefaultAD()
    {
        _cfg = GroMoreConfig.Instance;
        MobileLog.Log("CreateDefaultAD with " + _cfg.AppId);

        // SplashSize reports the current screen width and height rather than a serialized size, so
        // the splash uses the screen size at the moment of this call.
        DefaultSplash = new GroMoreSplash(_cfg.AppId, _cfg.SplashSize)       // 开发者自己设置的集成名称和Id，和开屏广告的代码位尺寸
          .SetExpress(true)
          .SetButtonType(_cfg.SplashButtonType)
          .SetPopType(_cfg.SplashDownloadType);

        DefaultBanner = new GroMoreBanner(_cfg.AppId, _cfg.BannerSize);

        DefaultInterstital = new GroMoreInterstitial(_cfg.AppId, _cfg.InterstitalSize)     // 开发者自己设置的集成名称和Id，和插屏广告的代码位尺寸
          .SetExpress(true)
          .SetFullScreen(true);

        DefaultReward = new GroMoreReward(_cfg.AppId, _cfg.RewardSize)       // 开发者自己设置的集成名称和Id，和激励视频广告的代码位尺寸
          .SetExpress(true);
    }
    #endregion

    #region 开屏广告

    public GroMoreSplash SplashLoad() => SplashLoad(DefaultSplash);

    public GroMoreSplash SplashLoad(int cfgIndex) => SplashLoad(DefaultSplash, cfgIndex);

    public GroMoreSplash SplashLoad(string unitId) => SplashLoad(DefaultSplash, unitId);
    /// <summary>
    /// -1 makes GetUnitId return a random entry from the splash list, or an empty string if that
    /// list is empty.
    /// </summary>
    public GroMoreSplash SplashLoad(GroMoreSplash ad) => SplashLoad(ad, -1);

    /// <summary>
    /// An index past the end is clamped to the last entry: with three units, index 5 selects index
    /// 2.
    /// </summary>
    public GroMoreSplash SplashLoad(GroMoreSplash ad, int cfgIndex) => SplashLoad(ad, _cfg.GetUnitId(GroMoreType.Splash, cfgIndex));

    public GroMoreSplash SplashLoad(GroMoreSplash ad, string unitId)
    {
        return ad.Load(unitId);
    }



    public GroMoreSplash SplashLoadAndPlay() => SplashLoadAndPlay(DefaultSplash);

    public GroMoreSplash SplashLoadAndPlay(int cfgIndex) => SplashLoadAndPlay(DefaultSplash, cfgIndex);

    public GroMoreSplash SplashLoadAndPlay(string unitId) => SplashLoadAndPlay(DefaultSplash, unitId);

    public GroMoreSplash SplashLoadAndPlay(GroMoreSplash ad) => SplashLoadAndPlay(ad, -1);

    public GroMoreSplash SplashLoadAndPlay(GroMoreSplash ad, int cfgIndex) => SplashLoadAndPlay(ad, _cfg.GetUnitId(GroMoreType.Splash, cfgIndex));

    public GroMoreSplash SplashLoadAndPlay(GroMoreSplash ad, string unitId)
    {
        return ad.LoadAndPlay(unitId);
    }


    public GroMoreSplash SplashPlayCached() => SplashPlayCached(DefaultSplash);
    /// <summary>
    /// Shows what this object has already loaded; no unit ID is resolved.
    /// </summary>
    public GroMoreSplash SplashPlayCached(GroMoreSplash ad)
    {
        return ad.Play();
    }
    #endregion



    #region 插屏广告
    public GroMoreInterstitial InterstitalLoad() => InterstitalLoad(DefaultInterstital);

    public GroMoreInterstitial InterstitalLoad(int cfgIndex) => InterstitalLoad(DefaultInterstital, cfgIndex);

    public GroMoreInterstitial InterstitalLoad(string unitId) => InterstitalLoad(DefaultInterstital, unitId);

    public GroMoreInterstitial InterstitalLoad(GroMoreInterstitial ad) => InterstitalLoad(ad, -1);

    public GroMoreInterstitial InterstitalLoad(GroMoreInterstitial ad, int cfgIndex) => InterstitalLoad(ad, _cfg.GetUnitId(GroMoreType.Interstital, cfgIndex));

    public GroMoreInterstitial InterstitalLoad(GroMoreInterstitial ad, string unitId)
    {
        return ad.Load(unitId);
    }



    public GroMoreInterstitial InterstitalLoadAndPlay() => InterstitalLoadAndPlay(DefaultInterstital);

    public GroMoreInterstitial InterstitalLoadAndPlay(int cfgIndex) => InterstitalLoadAndPlay(DefaultInterstital, cfgIndex);

    public GroMoreInterstitial InterstitalLoadAndPlay(string unitId) => InterstitalLoadAndPlay(DefaultInterstital, unitId);

    public GroMoreInterstitial InterstitalLoadAndPlay(GroMoreInterstitial ad) => InterstitalLoadAndPlay(ad, -1);

    public GroMoreInterstitial InterstitalLoadAndPlay(GroMoreInterstitial ad, int cfgIndex) => InterstitalLoadAndPlay(ad, _cfg.GetUnitId(GroMoreType.Interstital, cfgIndex));

    public GroMoreInterstitial InterstitalLoadAndPlay(GroMoreInterstitial ad, string unitId)
    {
        return ad.LoadAndPlay(unitId);
    }


    public GroMoreInterstitial InterstitalPlayCached() => InterstitalPlayCached(DefaultInterstital);
    public GroMoreInterstitial InterstitalPlayCached(GroMoreInterstitial ad)
    {
        return ad.Play();
    }
    #endregion

    
    #region 横幅广告
    public GroMoreBanner BannerLoadAndPlay() => BannerLoadAndPlay(DefaultBanner);

    public GroMoreBanner BannerLoadAndPlay(int cfgIndex) => BannerLoadAndPlay(DefaultBanner, cfgIndex);

    public GroMoreBanner BannerLoadAndPlay(string unitId) => BannerLoadAndPlay(DefaultBanner, unitId);

    public GroMoreBanner BannerLoadAndPlay(GroMoreBanner ad) => BannerLoadAndPlay(ad, -1);

    public GroMoreBanner BannerLoadAndPlay(GroMoreBanner ad, int cfgIndex) => BannerLoadAndPlay(ad, _cfg.GetUnitId(GroMoreType.Banner, cfgIndex));

    public GroMoreBanner BannerLoadAndPlay(GroMoreBanner ad, string unitId)
    {
        return ad.LoadAndPlay(unitId);
    }
    #endregion


    #region 奖励视频广告

    /// <summary>
    /// The reward overloads carry reward name, count and extra data down to InvokeReward, the only
    /// place they are used.
    /// </summary>
    public GroMoreReward RewardLoad(string reward, int count, string extra = "") => RewardLoad(DefaultReward, -1, reward, count, extra);

    public GroMoreReward RewardLoad(int cfgIndex, string reward, int count, string extra = "") => RewardLoad(DefaultReward, cfgIndex, reward, count, extra);

    public GroMoreReward RewardLoad(string unitId, string reward, int count, string extra = "") => RewardLoad(DefaultReward, unitId, reward, count, extra);

    public GroMoreReward RewardLoad(GroMoreReward ad, string reward, int count, string extra = "") => RewardLoad(ad, -1, reward, count, extra);

    public GroMoreReward RewardLoad(GroMoreReward ad, int cfgIndex, string reward, int count, string extra = "") => RewardLoad(ad, _cfg.GetUnitId(GroMoreType.Reward, cfgIndex), reward, count, extra);

    public GroMoreReward RewardLoad(GroMoreReward ad, string unitId, string reward, int count, string extra = "")
    {
        return InvokeReward(ad, unitId, reward, count, extra);
    }



    public GroMoreReward RewardLoadAndPlay(string reward, int count, string extra = "") => RewardLoadAndPlay(DefaultReward, -1, reward, count, extra);

    public GroMoreReward RewardLoadAndPlay(int cfgIndex, string reward, int count, string extra = "") => RewardLoadAndPlay(DefaultReward, cfgIndex, reward, count, extra);

    public GroMoreReward RewardLoadAndPlay(string unitId, string reward, int count, string extra = "") => RewardLoadAndPlay(DefaultReward, unitId, reward, count, extra);

    public GroMoreReward RewardLoadAndPlay(GroMoreReward ad, string reward, int count, string extra = "") => RewardLoadAndPlay(ad, -1, reward, count, extra);

    public GroMoreReward RewardLoadAndPlay(GroMoreReward ad, int cfgIndex, string reward, int count, string extra = "") => RewardLoadAndPlay(ad, _cfg.GetUnitId(GroMoreType.Reward, cfgIndex), reward, count, extra);

    public GroMoreReward RewardLoadAndPlay(GroMoreReward ad, string unitId, string reward, int count, string extra = "")
    {
        return InvokeReward(ad, unitId, reward, count, extra, true);
    }



    public GroMoreReward RewardPlayCached() => RewardPlayCached(DefaultReward);
    public GroMoreReward RewardPlayCached(GroMoreReward ad)
    {
        return ad.Play();
    }


    /// <summary>
    /// SetRewardInfo runs before Load or LoadAndPlay so that the request carries the user ID and
    /// reward details; autoPlay chooses between the two.
    /// </summary>
    private GroMoreReward InvokeReward(GroMoreReward ad, string unitId, string reward, int count, string extra = "", bool autoPlay = false)
    {
        ad.SetRewardInfo(AdUserId, reward, count, extra);
        if (!autoPlay)
        {
            return ad.Load(unitId);
        }
        else
        {
            return ad.LoadAndPlay(unitId);
        }
    }
    #endregion
    #endregion
}
