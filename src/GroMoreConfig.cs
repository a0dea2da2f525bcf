using System.Collections.Generic;
using UnityEngine;

using ByteDance.Union;

[CreateAssetMenu(fileName = "GroMoreConfig", menuName = "ScriptableObject/GroMoreConfig")]
public class GroMoreConfig : ScriptableObject
{
    [SerializeField]
    private ABUDownloadType m_SplashDownloadType;

    [SerializeField] ABUSplashButtonType m_SplashButtonType = ABUSplashButtonType.ABUSplashButtonTypeFullScreen;
    public ABUSplashButtonType SplashButtonType => m_SplashButtonType;
    public ABUDownloadType SplashDownloadType => m_SplashDownloadType;

    
    [SerializeField] Vector2Int m_SplashSize = new Vector2Int(1080,1920);
    [SerializeField] Vector2Int m_InterstitalSize = new Vector2Int(1080,1920);
    [SerializeField] Vector2Int m_RewardSize = new Vector2Int(1080, 1920);
    [SerializeField] Vector2Int m_BannerSize = new Vector2Int(320, 150);

    public Vector2Int SplashSize => new Vector2Int(Screen.width, Screen.height);
    public Vector2Int InterstitalSize => m_InterstitalSize;
    public Vector2Int BannerSize => m_BannerSize;
    public Vector2Int RewardSize => m_RewardSize;

    
    [SerializeField] string m_Android_AppId = "YOUR_APP_ID";
    [SerializeField] List<string> m_Android_Splash_Units = new List<string>();
    [SerializeField] List<string> m_Android_Interstital_Units = new List<string>();
    [SerializeField] List<string> m_Android_Banner_Units = new List<string>();
    [SerializeField] List<string> m_Android_Reward_Units = new List<string>();

    [SerializeField] string m_iOS_AppId = "YOUR_APP_ID";
    [SerializeField] List<string> m_iOS_Splash_Units = new List<string>();
    [SerializeField] List<string> m_iOS_Interstital_Units = new List<string>();
    [SerializeField] List<string> m_iOS_Banner_Units = new List<string>();
    [SerializeField] List<string> m_iOS_Reward_Units = new List<string>();
    

    // 当前注册的变量
    private string _currAppId;
    private List<string> _currSplashUnits;
    private List<string> _currInterstitalUnits;
    private List<string> _currBannerUnits;
    private List<string> _currRewardUnits;
    


    private void OnEnable()
    {
#if UNITY_ANDROID

        _currAppId = m_Android_AppId;
        _currSplashUnits = m_Android_Splash_Units;
        _currInterstitalUnits = m_Android_Interstital_Units;
        _currBannerUnits = m_Android_Banner_Units;
        _currRewardUnits = m_Android_Reward_Units;

#elif UNITY_IOS

        _currAppId = m_iOS_AppId;
        _currSplashUnits = m_iOS_Splash_Units;
        _currInterstitalUnits = m_iOS_Interstital_Units;
        _currBannerUnits = m_iOS_Banner_Units;
        _currRewardUnits = m_iOS_Reward_Units;

#else
        _currAppId = m_Android_AppId;
        _currSplashUnits = m_Android_Splash_Units;
        _currInterstitalUnits = m_Android_Interstital_Units;
        _currBannerUnits = m_Android_Banner_Units;
        _currRewardUnits = m_Android_Reward_Units;
#endif


    }

    #region 接口

    public string AppId => _currAppId;

    public string GetUnitId(GroMoreType type, int index)
    {
        List<string> list = null;
        switch (type)
        {
            case GroMoreType.Splash: 
                list = _currSplashUnits;
                break;
            case GroMoreType.Interstital: 
                list = _currInterstitalUnits;
                break;
            case GroMoreType.Banner:
                list = _currBannerUnits;
                break;
            case GroMoreType.Reward:
                list = _currRewardUnits;
                break;
            default:
                break;
        }

        if (list == null || list.Count <= 0)
        {
            return "";
        }

        if (index >= list.Count)
        {
            index = list.Count - 1;
        }

        if (index != -1)
        {
            return list[index];
        }

        return list[Random.Range(0, list.Count)];
    }

    public void SetUnitId(GroMoreType type, string id, int index = 0)
    {
        List<string> list = null;
        switch (type)
        {
            case GroMoreType.Splash: 
                list = _currSplashUnits;
                break;
            case GroMoreType.Interstital: 
                list = _currInterstitalUnits;
                break;
            case GroMoreType.Banner:
                list = _currBannerUnits;
                break;
            case GroMoreType.Reward:
                list = _currRewardUnits;
                break;
            default:
                break;
        }

        if (list == null)
        {
            return;
        }

        if (list.Count <= index)
        {
            list.Add(id);
        }
        else
        {
            list[index] = id;
        }
        
    }

    public void SetAppId(string appId)
    {
        _currAppId = appId;
    }
    #endregion


    
    #region 单例
    private static GroMoreConfig _instance;
    public static GroMoreConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<GroMoreConfig>(nameof(GroMoreConfig));
            }

            if (_instance == null)
            {
                _instance = CreateInstance<GroMoreConfig>();
            }

            return _instance;
        }
    }
    #endregion
}
