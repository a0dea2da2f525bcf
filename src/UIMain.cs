/*
 * Main lobby screen. It shows the selected hero icon and map name, a map red dot, contact info and
 * background music. Its buttons open the map, shop, settings and battle screens. Child references
 * are bound once in InitFind. OnShow refreshes the displayed data, Start wires the buttons once,
 * and messenger events re-run the matching refreshes while the object is enabled. Starting a game
 * resets the chosen map layer, builds fresh battle data from the current hero and map selections,
 * and opens the battle UI.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMain : UIBase
{
    private UIButton btnStartGame;
    private UIButton btnNewGame;
    private UIText textContactInfo;
    private UIButton btnJoinQQGroup;
    private UIButton btnMap;
    private Transform btnMap_RedDot;

    private Image imgHeroIcon;
    private UIButton btnOpenSetting;
    private Image imgMapIcon;
    [SerializeField] private UIText uiMapName;
    [SerializeField] private InputField inputText_TestConfigPath;
    private UIButton btnOpenShop;

    internal Transform centerViewParent { get; private set; }

    [SerializeField]
    private AudioClip[] bgms;
    private void Awake()
    {
        float waitTime = 0;
        float delay = 1.5f;
        // Tweens a throwaway float for 1.5 seconds purely as a timer, then checks for unclaimed
        // battle rewards.
        DOTween.To(() => { return waitTime; }, (x) => { waitTime = x; }, delay, delay).OnComplete(() =>
        {
            WaitOpenErrorLevelAward();
        });
    }

    /// <summary>
    /// Opens the reward-recovery dialog only when cached rewards exist, are claimable and contain
    /// at least one nonzero item. It is skipped when the stored claim time equals the cache's
    /// lastTime.
    /// </summary>
    private void WaitOpenErrorLevelAward()
    {

        if (PlayerData.cacheBattleAwardDatas != null && PlayerData.cacheBattleAwardDatas.isCanGet)
        {
            if (PlayerData.cacheBattleAwardDatas.exp > 0 || PlayerData.cacheBattleAwardDatas.coin > 0 || PlayerData.cacheBattleAwardDatas.diamond > 0 || PlayerData.cacheBattleAwardDatas.equipIds.Count > 0 || PlayerData.cacheBattleAwardDatas.itemIds.Count > 0)
            {
                if (PlayerData.allMapLevel.lastGetFindErrorAwardTime == PlayerData.cacheBattleAwardDatas.lastTime)
                {
                    Debug.Log("该找回关卡数据已经领取过了， 不再弹出显示");
                    return;
                }
                MonoSingleton<AssetManager>.Instance.Open<UIBattleErrorAward>();
            }
        }
    }

    private void InitFind(Transform transform)
    {
        // A non-null btnStartGame marks the view as already bound. Later calls return early, so
        // the looping scale tween below starts only once.
        if (btnStartGame != null)
        {
            return;
        }
        btnStartGame = transform.Find("center/btnStartGame").GetComponent<UIButton>();
        centerViewParent = transform.Find("centerViewParent");
        imgMapIcon = transform.Find("center/imgMapIcon").GetComponent<Image>();
        btnNewGame = transform.Find("center/btnNewGame").GetComponent<UIButton>();
        textContactInfo = transform.Find("center/textContactInfo").GetComponent<UIText>();
        btnJoinQQGroup = transform.Find("center/textContactInfo/btnJoinQQGroup").GetComponent<UIButton>();
        btnMap = transform.Find("center/btnMap").GetComponent<UIButton>();
        btnMap_RedDot = transform.Find("center/btnMap/btnMap_RedDot");

        imgHeroIcon = transform.Find("center/HeroIconBg/imgHeroIcon").GetComponent<Image>();
        btnOpenSetting = transform.Find("center/btnOpenSetting").GetComponent<UIButton>();
        btnOpenShop = transform.Find("center/btnOpenShop").GetComponent<UIButton>();

        // Finishes any tween already on the icon before starting an endless yoyo between its
        // current scale and 1.01 over one second.
        imgMapIcon.transform.DOComplete();
        imgMapIcon.transform.DOScale(1.01f, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public override void OnShow(params object[] args)
    {
        InitFind(transform);

        textContactInfo.SetText(ScriptableSingleton<GameSettings>.Instance.gm_contactInfo);

        UpdateHeroIcon();

        // The test config path field exists only when it is assigned in the inspector, and it is
        // filled only in Editor mode.
        if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Editor && inputText_TestConfigPath != null)
        {
            inputText_TestConfigPath.text = TestCanChangeConfig.FolderPath;
        }
        OnLobby_UpdateSelectMap();

        UpdateRedDot();

        // Music starts 0.1 seconds after showing, and only if at least one clip is assigned.
        StartCoroutine(IE_PlayBgm());
    }

    private IEnumerator IE_PlayBgm()
    {
        yield return new WaitForSeconds(0.1f);
        if (bgms != null && bgms.Length > 0)
        {
            MonoSingleton<SoundManager>.Instance.PlayMusics(bgms);
        }
    }

    /// <summary>
    /// Hides the dot, then shows it as soon as any map has a cleared level whose first-finish award
    /// has not been taken.
    /// </summary>
    private void UpdateRedDot()
    {
        btnMap_RedDot.gameObject.SetActive(false);
        foreach (PlayerData_MapLevel map in PlayerData.allMapLevel.maps)
        {
            if (map.succeedLevelCount > 0 && map.isGetFirstFinishAward == false)
            {
                btnMap_RedDot.gameObject.SetActive(true);
                return;
            }
        }
    }

    /// <summary>
    /// Button listeners are added here rather than in OnShow. Start runs once per component, so
    /// handlers are not duplicated when the screen is shown again.
    /// </summary>
    private void Start()
    {
        UIEventAdd();
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled lobby receives no messenger events.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("Lobby_UpdateSelectHero", OnLobby_UpdateSelectHero);
        Messenger.AddListener("Lobby_UpdateSelectMap", OnLobby_UpdateSelectMap);
        Messenger.AddListener("Lobby_OnGetMapFinishAward", Lobby_OnGetMapFinishAward);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("Lobby_UpdateSelectHero", OnLobby_UpdateSelectHero);
        Messenger.RemoveListener("Lobby_UpdateSelectMap", OnLobby_UpdateSelectMap);
        Messenger.RemoveListener("Lobby_OnGetMapFinishAward", Lobby_OnGetMapFinishAward);
    }

    private void Lobby_OnGetMapFinishAward()
    {
        UpdateRedDot();
    }

    private void OnLobby_UpdateSelectMap()
    {
        // A map ID of 0 is treated as no selection and defaults to map 1. An ID that is not in
        // config leaves the previous name shown.
        if (PlayerData.currentSelectedMapID == 0)
        {
            PlayerData.currentSelectedMapID = 1;
        }
        ConfigManager.Maps.TryGetValue(PlayerData.currentSelectedMapID, out Configs.Map mapData);
        if (mapData != null)
        {
            uiMapName.SetText(mapData.mapName);
        }
    }

    private void OnLobby_UpdateSelectHero()
    {
        UpdateHeroIcon();
    }

    public void OnClickBattle()
    {
        Debug.Log("EnterBattle");
    }

    /// <summary> 更新英雄头像 </summary>
    private void UpdateHeroIcon()
    {
        // If no hero data exists, the previous sprite stays in place.
        HeroLobbyData heroData = PlayerData.GetHeroLobbyData(PlayerData.currentSelectedHeroID);
        if (heroData != null)
        {
            Configs.Hero data = heroData.heroLvData.heroConfigData;
            Sprite sprite = ScriptableSingleton<GameSettings>.Instance.SA_MapAndHero.GetSprite(data.heroActorName);
            imgHeroIcon.sprite = sprite;
        }
    }

    private void UIEventAdd()
    {
        btnMap.onClick.AddListener(OnClick_btnMap);
        btnStartGame.onClick.AddListener(OnClick_btnStartGame);
        btnNewGame.onClick.AddListener(OnClick_btnNewGame);
        btnOpenShop.onClick.AddListener(OnClick_btnOpenShop);
        btnOpenSetting.onClick.AddListener(OnClick_btnOpenSetting);
        btnJoinQQGroup.onClick.AddListener(OnClick_btnJoinQQGroup);
    }

    private void OnClick_btnJoinQQGroup()
    {
        Application.OpenURL(ScriptableSingleton<GameSettings>.Instance.gm_contactInfo_urlStr);

    }

    /// <summary>
    /// Moves the shop under centerViewParent without keeping world position, so it takes the
    /// lobby's local layout, and resets its scale to 1.
    /// </summary>
    private void OnClick_btnOpenShop()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIShop>();
        UIShop uiShop = MonoSingleton<AssetManager>.Instance.GetUI<UIShop>();
        UIMain uiMain = MonoSingleton<AssetManager>.Instance.GetUI<UIMain>();
        if (uiShop != null && uiMain != null)
        {
            uiShop.transform.SetParent(uiMain.centerViewParent, false);
            uiShop.transform.localScale = Vector3.one;
        }
    }

    private void OnClick_btnOpenSetting()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIMainSetting>();
    }

    private void OnClick_btnNewGame()
    {


    }

    private void OnClick_btnMap()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIMapSelect>();
    }

    /// <summary>
    /// The order matters. An unknown map ID falls back to 1, then its layer is cleared, then
    /// CreateNewData runs before anything is assigned on BattleDataManager.Instance.
    /// </summary>
    private void OnClick_btnStartGame()
    {
        ConfigManager.Maps.TryGetValue(PlayerData.currentSelectedMapID, out Configs.Map map);
        if (map == null)
        {
            PlayerData.currentSelectedMapID = 1;
        }
        //创建新的地图层
        PlayerData.allMapLevel.ClearMapLayer(PlayerData.currentSelectedMapID);
        BattleDataManager.CreateNewData();

        PlayerData_MapLevel currentMapLayer = BattleDataManager.Instance.currentMapLayer = PlayerData.allMapLevel.GetMap(PlayerData.currentSelectedMapID);
        BattleDataManager.Instance.currentHeroID = PlayerData.currentSelectedHeroID;
        // Uses the dictionary indexer, which throws if currentMapLayer.mapId has no map config.
        BattleDataManager.Instance.Set_mapConfig(ConfigManager.Maps[currentMapLayer.mapId]);
        Debug.Log("OnClick_btnStartGame");
        MonoSingleton<AssetManager>.Instance.Open<UIBattle>();
    }

    /// <summary>测试按钮 清理测试的配置文件</summary>
    public void Test_OnClick_btnClearConfigs()
    {
        TestCanChangeConfig.ClearDeleteTestConfigFiles();
        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("清理了测试配置");
    }
    /// <summary>测试按钮 重载加载了可修改的配置文件</summary>
    public void Test_OnClick_btnReloadConfigs()
    {
        // A failed reload is caught, logged as a warning and reported in a prompt instead of
        // propagating.
        try
        {
            ConfigManager.InitLoadAllConfig();
            PlayerData.InitRuntimeData();
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("加载测试配置序列化成功");

        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("异常" + ex.Message);
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("加载测试配置异常，请检查最后修改的内容");

        }
    }

    /// <summary>
    /// Hides every child placed under centerViewParent, such as the shop. It depends on InitFind
    /// having already bound centerViewParent.
    /// </summary>
    internal void CloseChildView()
    {
        for (int i = 0; i < centerViewParent.childCount; i++)
        {
            centerViewParent.GetChild(i).gameObject.SetActive(false);
        }
    }
}
