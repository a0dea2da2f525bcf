/*
 * Runs the battle screen's overlay. OnShow finds the widgets once, resets the auto-battle and
 * speed controls, plays the layer-entry wipe, and builds the child grid and PK components.
 * Messenger events, added in OnEnable and removed in OnDisable, let the battle logic refresh the
 * top info, report a cleared layer, advance automatically, change the speed label and show or hide
 * the path button. Layer progress, the retreat reward rate and the auto-battle state live in
 * BattleDataManager.Instance and PlayerData, which the handlers read and write. Game over and
 * retreat both end in IE_WaitShowOverResult, which sets the reward rate and the recorded best
 * layer before it opens the stats window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIBattle : UIBase
{
    UIButton btnAuto;
    Toggle toggleAutoSelectSkill;
    UIButton btnBattleSpeed;
    UIButton btnClearDragPathway;
    UIText btnBattleSpeed_Text;


    UIButton btnCloseAuto;
    UIButton btnLevelAward;
    UIButton btnRetreat;
    UIButton btnEnterNextLayer;

    UIButton btnMonsterAttributeSwitch;
    UIText btnMonsterAttributeSwitch_Text;

    UIButton btnOpenSkillView;
    UIButton btnOpenAttributeView;
    UIButton btnOpenDetails;

    UIText textMapName;
    UIButton btnOpenSetting;
    UIText textMapLayer;

    RectTransform anmLeft;
    RectTransform anmRight;
    Image enterLevelAnm;

    /// <summary>
    /// Length in seconds of the slide that opens the layer-entry cover; the inspector range allows
    /// 0 to 3.
    /// </summary>
    [SerializeField] [Range(0f, 3f)] float enterAnmTime = 1f;
    [SerializeField] Ease enterAnmEase = Ease.Linear;

    /// <summary>
    /// Holds the endless blink tween on the next-layer button so StopCanEnterNextLayer can kill it
    /// and restore the colour.
    /// </summary>
    Tweener anmCanEnterNextLayer;

    BattleGridsManager battleGridsManager;

    BattlePlayPK battlePlayPK;

    bool isMonsterAttributeSwitch;

    /// <summary>
    /// The two eye sprites mark whether the monster attribute display is on; the style update skips
    /// the sprite swap when either is unassigned.
    /// </summary>
    [SerializeField] Sprite sprite_Eye_1;
    [SerializeField] Sprite sprite_Eye_2;

    private void InitFind(Transform transform)
    {
        // A non-null btnAuto means the lookups already ran, so later shows reuse the cached
        // references.
        if (btnAuto != null)
        {
            return;
        }

        btnAuto = transform.Find("bottom/btnAuto").GetComponent<UIButton>();
        toggleAutoSelectSkill = transform.Find("bottom/toggleAutoSelectSkill").GetComponent<Toggle>();
        btnBattleSpeed = transform.Find("bottom/btnBattleSpeed").GetComponent<UIButton>();
        btnClearDragPathway = transform.Find("bottom/btnClearDragPathway").GetComponent<UIButton>();
        btnBattleSpeed_Text = btnBattleSpeed.transform.GetComponentInChildren<UIText>();
        btnCloseAuto = transform.Find("bottom/btnCloseAuto").GetComponent<UIButton>();
        btnOpenSkillView = transform.Find("bottom/btnOpenSkillView").GetComponent<UIButton>();
        btnOpenDetails = transform.Find("bottom/btnOpenDetails").GetComponent<UIButton>();
        btnOpenAttributeView = transform.Find("bottom/btnOpenAttributeView").GetComponent<UIButton>();

        textMapName = transform.Find("top/textMapName").GetComponent<UIText>();
        btnOpenSetting = transform.Find("top/btnOpenSetting").GetComponent<UIButton>();

        anmLeft = transform.Find("enterLevelAnm/anmLeft").GetComponent<RectTransform>();
        btnLevelAward = transform.Find("bottom/btnLevelAward").GetComponent<UIButton>();
        textMapLayer = transform.Find("top/textMapLayer").GetComponent<UIText>();
        anmRight = transform.Find("enterLevelAnm/anmRight").GetComponent<RectTransform>();
        btnRetreat = transform.Find("bottom/btnRetreat").GetComponent<UIButton>();
        btnEnterNextLayer = transform.Find("btnEnterNextLayer").GetComponent<UIButton>();

        btnMonsterAttributeSwitch = transform.Find("btnMonsterAttributeSwitch").GetComponent<UIButton>();
        btnMonsterAttributeSwitch_Text = btnMonsterAttributeSwitch.GetComponentInChildren<UIText>();

        enterLevelAnm = transform.Find("enterLevelAnm").GetComponent<Image>();
    }

    public override void OnShow(params object[] args)
    {

        InitFind(transform);

        // Each show starts with auto battle off: the skill toggle and close-auto button are
        // hidden, the auto button is visible, and the speed label reads as 1.
        toggleAutoSelectSkill.gameObject.SetActive(false);
        Battle_OnChangeTimeScale(1);
        btnAuto.gameObject.SetActive(true);
        btnCloseAuto.gameObject.SetActive(false);
        // A new run starts without the blinking of a layer cleared before a retreat.
        StopCanEnterNextLayer();
        BattleUpdateTopInfo();
        ShowEnterAnm();

        // The grids are created after the entry animation starts; that animation also calls
        // SaveBattleAward.
        battleGridsManager = GetComponentInChildren<BattleGridsManager>();
        battleGridsManager.CreateGrids();

        // The switch state comes from PlayerData, so it carries over between battles.
        isMonsterAttributeSwitch = PlayerData.isMonsterAttributeSwitch;
        UpdateMonsterAttributeSwitchStyle();

        battlePlayPK = GetComponentInChildren<BattlePlayPK>();
        battlePlayPK.Init();

        // isPromptNewPlayer is static, so the tutorial prompt appears at most once per app session
        // even if the screen is shown again. The delayed call goes through XTimer, which this
        // component's Update advances each frame.
        if (PlayerData.isNewPlayer && !isPromptNewPlayer)
        {
            isPromptNewPlayer = true;
            XTimer.In(2, 1, (x) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("滑动格子中红棋到相邻的\n活跃怪物即可开始攻击！");
            });
        }
        StartCoroutine(IE_PlayBgm());
    }

    static bool isPromptNewPlayer = false;

    IEnumerator IE_PlayBgm()
    {
        // Music starts 0.1 s after the show, and only when bgms has at least one clip.
        yield return new WaitForSeconds(0.1f);
        if (bgms != null && bgms.Length > 0)
        {
            MonoSingleton<SoundManager>.Instance.PlayMusics(bgms);
        }
    }

    void BattleUpdateTopInfo()
    {
        textMapName.SetText(BattleDataManager.Instance.mapConfig.mapName);
        // Shows the current layer number in the "第N层" format, for example 第3层 for layer 3.
        textMapLayer.SetText("第" + BattleDataManager.Instance.currentMapLayer.mapLevelLayer + "层");
    }

    void Start()
    {
        // Start runs once per component, so the click listeners are added once even when the
        // screen is shown many times.
        UIEventAdd();
    }

    private void Update()
    {
        XTimer.Instance.Update();
    }

    private void OnEnable()
    {
        // The Messenger listeners are tied to OnEnable and OnDisable, so a hidden screen gets no
        // battle events and they are never added twice.
        Messenger.AddListener("Battle_UpdateTopInfo", BattleUpdateTopInfo);
        Messenger.AddListener("Battle_GameOver", OnBattle_GameOver);
        Messenger.AddListener("Battle_ShowPromptCanEnterNextLayer", Battle_ShowPromptCanEnterNextLayer);
        Messenger.AddListener("Battle_AutoEnterNextLyaer", Battle_AutoEnterNextLayer);
        Messenger.AddListener<float>("Battle_OnChangeTimeScale", Battle_OnChangeTimeScale);
        Messenger.AddListener<bool>("Battle_IsShow_btnClearDragPathway", Battle_IsShow_btnClearDragPathway);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("Battle_UpdateTopInfo", BattleUpdateTopInfo);
        Messenger.RemoveListener("Battle_GameOver", OnBattle_GameOver);
        Messenger.RemoveListener("Battle_ShowPromptCanEnterNextLayer", Battle_ShowPromptCanEnterNextLayer);
        Messenger.RemoveListener("Battle_AutoEnterNextLyaer", Battle_AutoEnterNextLayer);
        Messenger.RemoveListener<float>("Battle_OnChangeTimeScale", Battle_OnChangeTimeScale);
        Messenger.RemoveListener<bool>("Battle_IsShow_btnClearDragPathway", Battle_IsShow_btnClearDragPathway);
    }

    void Battle_IsShow_btnClearDragPathway(bool isShow)
    {
        if (btnClearDragPathway != null)
        {
            btnClearDragPathway.gameObject.SetActive(isShow);
        }
    }

    void Battle_OnChangeTimeScale(float timeScale)
    {
        // A scale below 1 shows the not-sped-up label; 1 or more shows the factor, so 2 reads as
        // "加速 x2".
        btnBattleSpeed_Text.SetText(timeScale < 1 ? "未加速" : string.Format("加速 x{0}", timeScale));
    }

    void Battle_AutoEnterNextLayer()
    {
        OnClick_btnEnterNextLayer();
    }

    void Battle_ShowPromptCanEnterNextLayer()
    {
        // The button blinks until the player presses it; auto battle goes on by itself.
        if (BattleDataManager.Instance.isAutoBattle)
        {
            // Under auto battle the layer advances at once through the same path as a button
            // press.
            OnClick_btnEnterNextLayer();
        }
        else
        {
            ShowCanEnterNextLayer();
        }
    }

    void OnBattle_GameOver()
    {
        StartCoroutine(IE_WaitShowOverResult());
    }

    IEnumerator IE_WaitShowOverResult(float waitTime = 2f)
    {
        yield return new WaitForSeconds(waitTime);

        // The reward rate is 1 when at least one boss was cleared and the current monster is a
        // dead LevelBossData. Otherwise it is 0.6 if the hero lives and 0.3 if the hero is dead.
        if (BattleDataManager.Instance.clearBossCount >= 1 && BattleDataManager.Instance.current_MonsterData as LevelBossData != null && (BattleDataManager.Instance.current_MonsterData as LevelBossData).isDie)
        {
            BattleDataManager.Instance.assetGetRate = 1;
        }
        else if (!BattleDataManager.Instance.current_HeroData.isDie)
        {
            BattleDataManager.Instance.assetGetRate = 0.6f;
        }
        else if (BattleDataManager.Instance.current_HeroData.isDie)
        {
            BattleDataManager.Instance.assetGetRate = 0.3f;
        }

        BattleDataManager.Instance.isEnd = true;//结束
        PlayerData_MapLevel mapLevel_Play = BattleDataManager.Instance.currentMapLayer;
        // Best-layer progress is recorded only above layer 1, and only when it rises. For example,
        // at layer 5 with best 3 the best becomes 5 if the last boss was killed, else 4.
        if (mapLevel_Play.mapLevelLayer > 1)
        {
            if (mapLevel_Play.succeedMaxLayer < mapLevel_Play.mapLevelLayer)
            {
                //记录打到多少关了
                if (BattleDataManager.Instance.isKillLastBoss)
                {
                    BattleDataManager.Instance.currentMapLayer.succeedMaxLayer = mapLevel_Play.mapLevelLayer;
                }
                else
                {
                    BattleDataManager.Instance.currentMapLayer.succeedMaxLayer = mapLevel_Play.mapLevelLayer - 1;
                }
            }
        }

        MonoSingleton<AssetManager>.Instance.Open<UIBattleOverStats>();
    }

    void UIEventAdd()
    {
        btnAuto.onClick.AddListener(OnClick_btnAuto);
        btnCloseAuto.onClick.AddListener(OnClick_btnCloseAuto);
        btnLevelAward.onClick.AddListener(OnClick_btnLevelAward);
        btnRetreat.onClick.AddListener(OnClick_btnRetreat);
        btnEnterNextLayer.onClick.AddListener(OnClick_btnEnterNextLayer);
        btnMonsterAttributeSwitch.onClick.AddListener(OnClick_btnMonsterAttributeSwitch);
        btnOpenSkillView.onClick.AddListener(OnClick_btnOpenSkillView);
        btnOpenAttributeView.onClick.AddListener(OnClick_btnOpenAttributeView);
        btnOpenDetails.onClick.AddListener(OnClick_btnOpenDetails);
        btnBattleSpeed.onClick.AddListener(OnClick_btnBattleSpeed);
        btnOpenSetting.onClick.AddListener(OnClick_btnOpenSetting);
        btnClearDragPathway.onClick.AddListener(OnClick_btnClearDragPathway);
        toggleAutoSelectSkill.onValueChanged.AddListener(OnTog_toggleAutoSelectSkill);
    }

    private void OnClick_btnClearDragPathway()
    {
        // Tells the battle logic to clear the drawn drag path, then hides the button until a
        // Battle_IsShow_btnClearDragPathway event shows it again.
        Messenger.Broadcast("Battle_ClickClearDragPathway");
        btnClearDragPathway.gameObject.SetActive(false);
    }

    private void OnClick_btnOpenSetting()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleSetting>();
    }

    private void OnTog_toggleAutoSelectSkill(bool isOn)
    {
        // Stores the toggle's current state in BattleDataManager, which keeps it for the next time
        // auto battle starts.
        BattleDataManager.Instance.isAutoSelectSkill = toggleAutoSelectSkill.isOn;
        MonoSingleton<SoundManager>.Instance.PlaySound("btn_");
    }

    private void OnClick_btnBattleSpeed()
    {
    }

    private void OnClick_btnOpenDetails()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleSkillDesc>();
    }

    private void OnClick_btnOpenAttributeView()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleAttributeDesc>();
    }

    private void OnClick_btnOpenSkillView()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleSkillDesc>();
    }

    private void OnClick_btnMonsterAttributeSwitch()
    {
        // The flag is saved to PlayerData before the broadcast; listeners receive the negation of
        // the stored value.
        isMonsterAttributeSwitch = !isMonsterAttributeSwitch;
        PlayerData.isMonsterAttributeSwitch = isMonsterAttributeSwitch;
        UpdateMonsterAttributeSwitchStyle();
        Messenger.Broadcast("Battle_MonsterAttributeSwitch", !isMonsterAttributeSwitch);
    }

    void UpdateMonsterAttributeSwitchStyle()
    {
        btnMonsterAttributeSwitch_Text.SetText(isMonsterAttributeSwitch ? "开启" : "关闭");
        if (sprite_Eye_1 != null && sprite_Eye_2 != null && btnMonsterAttributeSwitch != null) { btnMonsterAttributeSwitch.image.sprite = isMonsterAttributeSwitch ? sprite_Eye_1 : sprite_Eye_2; }
    }

    private void OnClick_btnEnterNextLayer()
    {
        // isCanClickEnterNextLayer is the gate set by the battle logic. It is cleared at once so a
        // second press or auto call cannot advance twice.
        if (!BattleDataManager.Instance.isCanClickEnterNextLayer)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("当前还不能进入下一关，请先消灭怪物!");
        }
        else
        {
            BattleDataManager.Instance.isCanClickEnterNextLayer = false;

            PlayerData_MapLevel mapLevel_Play = BattleDataManager.Instance.currentMapLayer;
            // For example, at layer 3 with best 2, the best becomes 3, succeedLayer becomes 3 and
            // the current layer moves to 4.
            if (mapLevel_Play.succeedMaxLayer < mapLevel_Play.mapLevelLayer)
            {
                BattleDataManager.Instance.currentMapLayer.succeedMaxLayer = mapLevel_Play.mapLevelLayer;
            }
            BattleDataManager.Instance.succeedLayer = BattleDataManager.Instance.currentMapLayer.mapLevelLayer;
            BattleDataManager.Instance.currentMapLayer.mapLevelLayer++;

            StopCanEnterNextLayer();

            // isShowSelectUI counts open award-selection windows; the onClose callback below
            // decrements it again.
            BattleDataManager.Instance.isShowSelectUI++;
            MonoSingleton<AssetManager>.Instance.Open<UIBattleSelectLayerAward>();
            // onClose is a static field replaced on every advance. When the award window closes,
            // it plays the entry wipe and then broadcasts Battle_EnterNextLayer so the battle
            // logic builds the new layer.
            UIBattleSelectLayerAward.onClose = () =>
               {
                   ShowEnterAnm();
                   BattleDataManager.Instance.isShowSelectUI--;
                   Messenger.Broadcast("Battle_EnterNextLayer");
               };
        }
    }

    private void OnClick_btnAuto()
    {
        // While the ad counter is 0 or below, auto battle needs a watched ad first. The prompt
        // closes whatever the player chooses, and auto starts only from the ad reward callback.
        if (PlayerData.battleAD.battleAuto_AdCount <= 0)
        {
            System.Action<bool> onResult = (isOpenAd) =>
            {
                if (isOpenAd)
                {
                    OpenLookAd("开启自动战斗", 1);
                }
                MonoSingleton<AssetManager>.Instance.Close<UIPromptAD>();
            };
            MonoSingleton<AssetManager>.Instance.Open<UIPromptAD>("观看广告今天可以开启自动，\n确认开启吗？", onResult);
        }
        else
        {
            StartAutoBattle();
        }
    }
    void OpenLookAd(string rewardName, int rewardCount, string extraData = "")
    {
        // Load and play failures show their message to the player. Only the reward callback
        // records the watch, increments battleAuto_AdCount so later presses skip the ad, and
        // starts auto battle.
        GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
            .OnLoadFail((ret) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>($"加载广告失败：\n{ret.Message}");
            })
            .OnLoadSuccess((ret) =>
            {

            })
            .OnPlayFail((ret) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>($"播放广告失败：\n{ret.Message}");
            })
            .OnPlaySuccess((ret) =>
            {
            })
            .OnReward((ret) =>
            {
                PlayerData.CacheLookAdSucceedNum();

                PlayerData.battleAD.battleAuto_AdCount++;
                StartAutoBattle();
            });
    }

    void StartAutoBattle()
    {
        toggleAutoSelectSkill.gameObject.SetActive(true);
        // The toggle is synced to the stored choice; setting isOn also fires
        // OnTog_toggleAutoSelectSkill when the value changes.
        toggleAutoSelectSkill.isOn = BattleDataManager.Instance.isAutoSelectSkill;
        BattleDataManager.Instance.StartAutoBattleTime();
        btnCloseAuto.gameObject.SetActive(true);
    }

    private void OnClick_btnCloseAuto()
    {
        toggleAutoSelectSkill.gameObject.SetActive(false);
        BattleDataManager.Instance.StopAutoBattleTime();
        btnCloseAuto.gameObject.SetActive(false);
    }

    private void OnClick_btnLevelAward()
    {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleOverResult>();
    }

    private void OnClick_btnRetreat()
    {

        System.Action<bool> onResult = (isRetreat) =>
        {
            if (isRetreat)
            {
                // Retreat reuses the game-over path with an almost instant delay, and auto battle
                // is stopped as well.
                StartCoroutine(IE_WaitShowOverResult(0.01f));
                OnClick_btnCloseAuto();
            }
            MonoSingleton<AssetManager>.Instance.Close<UIPromptBool>();
        };

        // The prompt text follows the same three cases, in the same order, as the reward rate set
        // in IE_WaitShowOverResult, so the percentage shown matches the rate applied.
        if (BattleDataManager.Instance.clearBossCount >= 1 && BattleDataManager.Instance.current_MonsterData as LevelBossData != null && (BattleDataManager.Instance.current_MonsterData as LevelBossData).isDie)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptBool>("击杀过boss撤退能获得100%冒险资源，\n确认撤退吗？", onResult);
        }
        else if (!BattleDataManager.Instance.current_HeroData.isDie)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptBool>("还没有击杀Boss撤退只能获得 60%冒险资源，\n确认撤退吗？", onResult);
        }
        else if (BattleDataManager.Instance.current_HeroData.isDie)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptBool>("英雄阵亡收益只有30%，\n确认撤退吗？", onResult);
        }
    }

    [SerializeField]
    AudioClip[] bgms;

    private void ShowEnterAnm()
    {
        btnClearDragPathway.gameObject.SetActive(false);
        MonoSingleton<SoundManager>.Instance.PlaySound("jinRuXiaYiCeng");
        enterLevelAnm.gameObject.SetActive(true);

        // Both halves start covering the screen, then slide out by their own width plus 10: a
        // width of 540 sends anmLeft to -550 and anmRight to 550.
        anmLeft.anchoredPosition = Vector2.zero;
        anmRight.anchoredPosition = Vector2.zero;

        anmLeft.DOAnchorPosX(-(anmLeft.sizeDelta.x + 10), enterAnmTime).SetEase(enterAnmEase);
        anmRight.DOAnchorPosX(anmRight.sizeDelta.x + 10, enterAnmTime).SetEase(enterAnmEase).OnComplete(() =>
        {
            if (enterLevelAnm != null)
            {
                enterLevelAnm.gameObject.SetActive(false);
            }

            BattleUpdateTopInfo();
        });
        // The battle award is saved when the animation starts, not when it finishes.
        BattleDataManager.Instance.SaveBattleAward();
    }

    private void ShowCanEnterNextLayer()
    {
        // Fades the button to gray and back every 0.5 s with no end, until StopCanEnterNextLayer
        // kills the tween.
        anmCanEnterNextLayer = btnEnterNextLayer.image.DOColor(Color.gray, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    private void StopCanEnterNextLayer()
    {
        // Without a stored tween there is nothing to stop; otherwise the colour is set back to
        // white so the button does not stay gray mid-fade.
        if (anmCanEnterNextLayer != null)
        {
            btnEnterNextLayer.image.color = Color.white;
            anmCanEnterNextLayer.Kill();
        }
    }
}
