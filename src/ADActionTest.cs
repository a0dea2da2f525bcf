/*
 * Wires a test screen to the ad helpers. Start fills each input from GroMoreConfig and binds each
 * panel's buttons by its position in m_ADTrans. The Test methods call GroMoreManager's load, play
 * or load-and-play entry points and chain callbacks that write each result into that panel's tip
 * text. Edits to the app-ID and unit-ID inputs are written back into the GroMoreConfig singleton,
 * so later loads through the manager read them. The tip fields are assigned in Start, so the Test
 * methods work only after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using ByteDance.Union;
using UnityEngine.Events;

public class ADActionTest : MonoBehaviour
{
    /// <summary>
    /// Selects which manager call a button makes: Load only fetches, Play shows whatever the
    /// default ad object already holds, and LoadAndPlay does both in one call.
    /// </summary>
    enum TestType { Load, Play, LoadAndPlay, }

    [SerializeField]
    private InputField m_InputAppId;
    /// <summary>
    /// Panels are matched to ad types by index: 0 splash, 1 interstitial, 2 banner, 3 reward. Each
    /// panel needs an InputField among its children, a Text on its last child, and at least three
    /// Buttons in hierarchy order; only the third is bound for the banner.
    /// </summary>
    [SerializeField]
    private Transform[] m_ADTrans;
    [SerializeField]
    private Text m_ThreadCount;

    /// <summary>
    /// Filled in Start from the last child of each panel, and every callback writes status into
    /// these, so a panel missing from m_ADTrans leaves its field null.
    /// </summary>
    private Text _splashTip, _interstitalTip, _bannerTip, _rewardTip;


    void Start ()
    {
        m_InputAppId.text = GroMoreConfig.Instance.AppId;
        // Changing the app ID rebuilds all four default ad objects through CreateDefaultAD, so
        // afterwards the Play buttons act on the new objects, not on ones loaded before the
        // change.
        m_InputAppId.onEndEdit.AddListener((str => 
        {
            GroMoreConfig.Instance.SetAppId(str);
            GroMoreManager.Instance.CreateDefaultAD();
        }));
        
        for (int i = 0; i < m_ADTrans.Length; i++)
        {
            var adTran = m_ADTrans[i];
            var inputUnitId = adTran.GetComponentInChildren<InputField>();

            // Declared inside the loop so each iteration's onEndEdit lambda below captures its own
            // copy; a panel beyond index 3 keeps Splash here, and its edits are written to the
            // splash list.
            var adType = GroMoreType.Splash;
            var tip = adTran.GetChild(adTran.childCount-1).GetComponent<Text>();
            var buttons = adTran.GetComponentsInChildren<Button>();

            // The OnClose callbacks restore this same idle text when an ad closes.
            tip.text = "待机";
            switch (i)
            {
                case 0:
                    adType = GroMoreType.Splash;
                    _splashTip = tip;
                    
                    buttons[0].onClick.AddListener((() =>
                    {
                        TestSplash(TestType.Load);
                    }));

                    buttons[1].onClick.AddListener((() =>
                    {
                        TestSplash(TestType.Play);
                    }));

                    buttons[2].onClick.AddListener((() => 
                    {
                        TestSplash(TestType.LoadAndPlay);
                    }));
    
                    // Index 0 shows the first configured splash unit, or an empty string when the
                    // list is empty.
                    inputUnitId.text = GroMoreConfig.Instance.GetUnitId(GroMoreType.Splash, 0);
                    break;
                case 1:
                    adType = GroMoreType.Interstital;
                    _interstitalTip = tip;
                    buttons[0].onClick.AddListener((() =>
                    {
                        TestInterstital(TestType.Load);
                    }));

                    buttons[1].onClick.AddListener((() =>
                    {
                        TestInterstital(TestType.Play);
                    }));

                    buttons[2].onClick.AddListener((() => 
                    {
                        TestInterstital(TestType.LoadAndPlay);
                    }));

                    inputUnitId.text = GroMoreConfig.Instance.GetUnitId(GroMoreType.Interstital, 0);
                    break;
                case 2:
                    adType = GroMoreType.Banner;
                    _bannerTip = tip;

                    // Only the third button is bound because GroMoreManager has no separate banner
                    // load or cached play.
                    buttons[2].onClick.AddListener(TestBanner);

                    inputUnitId.text = GroMoreConfig.Instance.GetUnitId(GroMoreType.Banner, 0);
                    break;
                case 3:
                    adType = GroMoreType.Reward;
                    _rewardTip = tip;
                    
                    buttons[0].onClick.AddListener(() =>
                    {
                        TestReward(TestType.Load, "rewardLoad", 100);
                    });

                    buttons[1].onClick.AddListener((() =>
                    {
                        // Play ignores the reward arguments; only the Load and LoadAndPlay paths
                        // pass them on to SetRewardInfo.
                        TestReward(TestType.Play, "", 0, "");
                    }));

                    buttons[2].onClick.AddListener((() => 
                    {
                        TestReward(TestType.LoadAndPlay, "rewardLoadAndPlay", 100, "extraData");
                    }));

                    inputUnitId.text = GroMoreConfig.Instance.GetUnitId(GroMoreType.Reward, 0);
                    break;
            }

            // SetUnitId with its default index 0 replaces the first entry, or appends when the
            // list is empty. The buttons load without an index, so the manager passes -1 and
            // GetUnitId picks a random entry; when several units are configured, the typed ID is
            // only one of the candidates.
            inputUnitId.onEndEdit.AddListener((id =>
            {
                GroMoreConfig.Instance.SetUnitId(adType, id);
            }));
        }
    }

    public void ShowDebugPanel()
    {
        // Opens the SDK's visual debug tool; nothing in this class calls it.
        ABUAdSDK.LauchVisualDebugTool();
    }
    /// <summary>
    /// Copies UnityThread.Current.TestData into the label on every frame.
    /// </summary>
    void Update ()
    {
        m_ThreadCount.text = UnityThread.Current.TestData;
    }

    #region Test Method
    /// <summary>
    /// Each branch attaches callbacks to the object the manager call returns; Load reports only
    /// load results, while Play and LoadAndPlay also reset the tip to the idle text on close.
    /// </summary>
    private void TestSplash(TestType type)
    {
        switch (type)
        {
            case TestType.Load:
                GroMoreManager.Instance
                    .SplashLoad()
                    .OnLoadFail((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnLoadSuccess((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }));
                break;
            // Plays whatever DefaultSplash holds from an earlier Load; this branch does not fetch.
            case TestType.Play:
                GroMoreManager.Instance
                    .SplashPlayCached()
                    .OnPlayFail((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnPlaySuccess((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnClose((ret =>
                    {
                        _splashTip.text = "待机";
                    }));
                break;
            case TestType.LoadAndPlay:
                GroMoreManager.Instance
                    .SplashLoadAndPlay()
                    .OnLoadFail((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnLoadSuccess((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnPlayFail((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnPlaySuccess((ret =>
                    {
                        _splashTip.text = ret.ToString();
                    }))
                    .OnClose((ret =>
                    {
                        _splashTip.text = "待机";
                    }));
                break;
            default: break;
        }
    }

    private void TestInterstital(TestType type)
    {
        switch (type)
        {
            case TestType.Load:
                GroMoreManager.Instance
                    .InterstitalLoad()
                    .OnLoadFail((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnLoadSuccess((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }));
                break;
            case TestType.Play:
                GroMoreManager.Instance
                    .InterstitalPlayCached()
                    .OnPlayFail((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnPlaySuccess((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnClose((ret =>
                    {
                        _interstitalTip.text = "待机";
                    }));
                break;
            case TestType.LoadAndPlay:
                GroMoreManager.Instance
                    .InterstitalLoadAndPlay()
                    .OnLoadFail((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnLoadSuccess((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnPlayFail((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnPlaySuccess((ret =>
                    {
                        _interstitalTip.text = ret.ToString();
                    }))
                    .OnClose((ret =>
                    {
                        _interstitalTip.text = "待机";
                    }));
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// Always loads and shows in one call, using a random banner unit from the config when several
    /// are listed.
    /// </summary>
    private void TestBanner()
    {
        GroMoreManager.Instance
            .BannerLoadAndPlay()
            .OnLoadFail((ret =>
            {
                _bannerTip.text = ret.ToString();
            }))
            .OnLoadSuccess((ret =>
            {
                _bannerTip.text = ret.ToString();
            }))
            .OnPlayFail((ret =>
            {
                _bannerTip.text = ret.ToString();
            }))
            .OnPlaySuccess((ret =>
            {
                _bannerTip.text = ret.ToString();
            }))
            .OnClose((ret =>
            {
                _bannerTip.text = "待机";
            }));
    }

    /// <summary>
    /// rewardName, rewardCount and extraData are stored on the reward ad by the manager before
    /// loading. The reward branches attach OnReward instead of OnClose, so the tip keeps the last
    /// message after the ad closes.
    /// </summary>
    private void TestReward(TestType type, string rewardName, int rewardCount, string extraData = "")
    {
            switch (type)
            {
                case TestType.Load:
                    GroMoreManager.Instance
                        .RewardLoad(rewardName, rewardCount, extraData)
                        .OnLoadFail((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnLoadSuccess((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }));
                    break;
                case TestType.Play:
                    GroMoreManager.Instance
                        .RewardPlayCached()
                        .OnPlayFail((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnPlaySuccess((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnReward((ret =>
                        {
                            // Data is read as an ABUAdapterRewardAdInfo to show the name and
                            // amount reported for the reward.
                            ABUAdapterRewardAdInfo info = ret.Data as ABUAdapterRewardAdInfo;
                            _rewardTip.text = "已领取奖励RewardId=" + info.rewardName + ", Count=" + info.rewardAmount;
                        }));
                    break;
                case TestType.LoadAndPlay:
                    GroMoreManager.Instance
                        .RewardLoadAndPlay(rewardName, rewardCount, extraData)
                        .OnLoadFail((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnLoadSuccess((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnPlayFail((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnPlaySuccess((ret =>
                        {
                            _rewardTip.text = ret.ToString();
                        }))
                        .OnReward((ret =>
                        {
                            ABUAdapterRewardAdInfo info = ret.Data as ABUAdapterRewardAdInfo;
                            _rewardTip.text = "已领取奖励RewardId=" + info.rewardName + ", Count=" + info.rewardAmount;
                        }));
                    break;
                default:

                    break;
            }
    }
    #endregion
}
