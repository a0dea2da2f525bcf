/*
 * Shows the first-clear reward for one map level and lets the player claim it once. OnShow looks
 * up the child widgets, then ShowAwards reads the map's firstFinishAward entries into fields,
 * fills the amount texts and one equip slot, and picks the button sprite and label. The receive
 * handler rechecks the level data, adds the stored amounts to the player, marks the reward
 * claimed, saves, and calls ShowAwards again to redraw. Button listeners are attached in Start
 * using references that InitFind assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;
using DG.Tweening;

public class UIFirstFinishAward : UIBase
{
    /// <summary>
    /// Static, so it is shared by every instance; it is invoked after the background button closes
    /// the window.
    /// </summary>
    internal static Action onClose;

    [SerializeField] Sprite sprite_CanReceive;
    [SerializeField] Sprite sprite_cantReceive;

    UIText textTitle;
    UIText textPrompt;
    UIText textCoin;
    UIText textExp;
    UIText textDiamond;
    UIButton btnReceiveAward;
    UIText btnReceiveAward_Text;
    UIButton btnCloseBg;

    Transform equipSlotParent;
    ItemAry<EquipSlot> itemAry_EquipSlot;

    /// <summary>当前已经通关玩家得到的金币总数</summary>
    int last_coin;
    int last_exp;
    int last_diamond;
    int awardEquipID;
    int maxSlotCount;
    PlayerData_MapLevel playerData_MapLevel;
    List<PlayerData_Equip> playerData_Equips;
    /// <summary>
    /// True only when the level has been cleared at least once and its reward is not yet claimed;
    /// it picks the button sprite.
    /// </summary>
    bool isCanGetAward;
    public override void OnShow(params object[] args)
    {
        InitFind(transform);
        // Without arguments, no reward is drawn, but the title is still set.
        if (args.Length > 0)
        {
            playerData_MapLevel = args[0] as PlayerData_MapLevel;
            ShowAwards();
        }
        textTitle.SetText("首次通关奖励");
    }

    void ShowAwards()
    {
        Configs.Map map;
        ConfigManager.Maps.TryGetValue(playerData_MapLevel.mapId, out map);
        if (map == null)
        {
            Debug.LogError("未知地图ID=>" + playerData_MapLevel.mapId);
            // An unknown map ID is logged and leaves the texts and slots unchanged.
            return;
        }
        // The entries are read by position: 0 is exp, 1 is coin, 2 is diamond and 3 is the equip
        // ID, so at least four are needed. The claim handler adds these stored fields rather than
        // reading the config again.
        last_exp = map.firstFinishAward[0];
        last_coin = map.firstFinishAward[1];
        last_diamond = map.firstFinishAward[2];
        awardEquipID = map.firstFinishAward[3];

        textCoin.SetText(last_coin.ToString());
        textExp.SetText(last_exp.ToString());
        textDiamond.SetText(last_diamond.ToString());

        if (playerData_Equips == null)
        {
            playerData_Equips = new List<PlayerData_Equip>();
        }

        // The list is reused and cleared, so redrawing after a claim still shows exactly one
        // equip.
        playerData_Equips.Clear();

        playerData_Equips.Add(new PlayerData_Equip() { equipCount = 1, equipID = awardEquipID });

        ShowBattleGetEquips(playerData_Equips);

        isCanGetAward = playerData_MapLevel.succeedLevelCount > 0 && !playerData_MapLevel.isGetFirstFinishAward;
        btnReceiveAward.image.sprite = isCanGetAward ? sprite_CanReceive: sprite_cantReceive;

        // The label depends only on the claimed flag, so an uncleared level shows "领取" next to the
        // cannot-receive sprite.
        btnReceiveAward_Text.SetText(!playerData_MapLevel.isGetFirstFinishAward ? "领取" : "已领取");
    }

    private void ShowBattleGetEquips(List<PlayerData_Equip> playerData_Equips)
    {
        maxSlotCount = playerData_Equips.Count;
        if (maxSlotCount < 8)
        {
            maxSlotCount = 8;
        }

        int showCount = 0;
        // Every slot is first reset to a visible empty frame, so slots beyond the equip count show
        // as blanks.
        foreach (var slot in itemAry_EquipSlot.items)
        {
            slot.SetActive(true);
            slot.SetActive_textEquipCount(false);
            slot.SetActive_Equip(false);
        }

        foreach (var equip in playerData_Equips)
        {
            var slot = itemAry_EquipSlot.GetItem(showCount);
            slot.UpdateEquipUI(equip, null, null);
            // The click handler captures this slot's equip and opens its info panel.
            var refEquip = equip;
            slot.Set_OnClick((s) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIEquipInfo>(refEquip, UIEquipInfo.ShowMode.GameOverEquip);
            });
            slot.Set_textEquipCount(equip.equipCount);
            slot.SetActive_textEquipCount(true);
            slot.SetIsCanClickEquip(false);
            slot.SetActive(true);
            showCount++;
        }
    }

    void Start()
    {
        UIEventAdd();
    }

    void InitFind(Transform transform)
    {
        // btnReceiveAward serves as the marker that the lookups have already run, so repeat shows
        // skip them.
        if (btnReceiveAward != null)
        {
            return;
        }
        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();
        textPrompt = transform.Find("bg/textPrompt").GetComponent<UIText>();
        textCoin = transform.Find("bg/AssetUI/Coin/textCoin").GetComponent<UIText>();
        textExp = transform.Find("bg/AssetUI/Exp/textExp").GetComponent<UIText>();
        textDiamond = transform.Find("bg/AssetUI/Diamond/textDiamond").GetComponent<UIText>();
        btnReceiveAward = transform.Find("bg/btnReceiveAward").GetComponent<UIButton>();
        btnReceiveAward_Text = transform.Find("bg/btnReceiveAward/btnReceiveAward_Text").GetComponent<UIText>();
        btnCloseBg = transform.Find("btnCloseBg").GetComponent<UIButton>();

        equipSlotParent = transform.Find("bg/Scroll View/Viewport/equipSlotParent");
        itemAry_EquipSlot = new JalleLix.UI.ItemAry<EquipSlot>(equipSlotParent);

    }

    private void UIEventAdd()
    {
        btnReceiveAward.onClick.AddListener(OnClick_btnReceiveAward);
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
    }

    private void OnClick_btnCloseBg()
    {
        MonoSingleton<AssetManager>.Instance.Close<UIFirstFinishAward>();
        if (onClose != null)
        {
            onClose();
        }
    }

    private void OnClick_btnReceiveAward()
    {
        // These checks repeat the isCanGetAward rules against live level data, so clicking the
        // greyed button still gets a prompt instead of a reward.
        if (playerData_MapLevel.succeedLevelCount <= 0)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("需要首次通过本关卡才能领取！");
            return;
        }

        if (playerData_MapLevel.isGetFirstFinishAward)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("<color=yellow>已领取过！不能再领取</color>");
            return;
        }

        Debug.Log("领取首次通关奖励");

        //增加奖励
        PlayerData.coin.Add(last_coin, false);
        PlayerData.diamond.Add(last_diamond, false);
        PlayerData.exp.Add(last_exp, false);
        PlayerData.allEquips.AddEquip(awardEquipID, 0, 0);
        Messenger.Broadcast("UpdateTopAssetUI");
        // The claimed flag is set before saving so that it is persisted; ShowAwards then switches
        // the sprite and label to the claimed state.
        playerData_MapLevel.isGetFirstFinishAward = true;
        Saveable<PlayerData>.Save(true);
        ShowAwards();
        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("<color=yellow>领取成功！</color>");
        Messenger.Broadcast("Lobby_OnGetMapFinishAward");


    }
}
