/*
 * Shows what a redeem code awarded; the code's Cdkey is passed as the first show argument. The
 * exp, coin and diamond amounts go to text fields, and each equipment id and any stone reward
 * become entries shown in item slots. This panel only displays the rewards, and nothing here
 * changes player data. Closing through the background button also raises the static onClose
 * callback.
 */
using Configs;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UICDKeyAward : UIBase {

    UIText textTitle;
    UIText textPrompt;
    UIText textCoin;
    UIText textExp;
    UIText textDiamond;
    UIButton btnReceiveAward;
    UIButton btnCloseBg;

    Transform equipSlotParent;
    ItemAry<EquipSlot> itemAry_EquipSlot;
    internal PlayerData_Items last_GetItems { get; private set; } = new PlayerData_Items();
    internal PlayerData_Equips last_GetEquips { get; private set; } = new PlayerData_Equips();

    int last_coin = 0;

    int last_exp = 0;

    int last_diamond = 0;

    int awardEquipID;

    int maxSlotCount;
    bool isCanGetAward;
    /// <summary>
    /// Static, so it is shared by every instance and raised only when closing through the
    /// background button.
    /// </summary>
    internal static Action onClose;
    Cdkey cdkeyDatas;
    List<PlayerData_Equip> playerData_Equips;
    List<PlayerData_Item> playerData_Items;

    public override void OnShow(params object[] args) {
        InitFind(this.transform);
        textTitle.SetText("恭喜获得兑换码奖励");

        // The title starts generic and takes the code's description only when the first argument
        // is a Cdkey.
        if (args != null&&args.Length>0) {
            cdkeyDatas = args[0] as Cdkey;
            if (cdkeyDatas != null) {
                textTitle.SetText($"恭喜获得{cdkeyDatas.desc}");
            }
        }

        last_GetItems = new PlayerData_Items();
        last_GetEquips = new PlayerData_Equips();

        ShowAwards();

        MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");

    }

    private void ShowAwards() {

        // With no code to show, the panel closes itself instead of showing empty rewards.
        if (cdkeyDatas == null) {
           MonoSingleton<AssetManager>.Instance.Close<UICDKeyAward>();
            return;
        }
        this.last_exp = cdkeyDatas.awardExp;
        this.last_coin = cdkeyDatas.awardCoin;
        this.last_diamond = cdkeyDatas.awardDiamond;

        textCoin.SetText($"{last_coin}");
        textExp.SetText($"{last_exp}");
        textDiamond.SetText($"{last_diamond}");


        // Both lists are created once and cleared on each show, so awards from an earlier code are
        // not carried over.
        if (playerData_Equips == null) {
            playerData_Equips = new List<PlayerData_Equip>();
        }
        if (playerData_Items == null) {
            playerData_Items = new List<PlayerData_Item>();
        }
        playerData_Equips.Clear();
        playerData_Items.Clear();


        if (cdkeyDatas.awardEquip != null && cdkeyDatas.awardEquip.Length != 0) {
            foreach (var equipId in cdkeyDatas.awardEquip) {
                // Each equipment id becomes its own entry with a count of 1, even when an id
                // repeats.
                playerData_Equips.Add(new PlayerData_Equip { equipCount = 1, equipID = equipId });
            }
        }



        if (cdkeyDatas.awardStone > 0) {
            // The stone reward becomes one item entry whose count is the whole stone amount.
            playerData_Items.Add(new PlayerData_Item { itemID = (int)BAG_TYPE.STONE, itemCount = cdkeyDatas.awardStone });
        }

        this.ShowBattleGetEquips(playerData_Equips, playerData_Items);
    }

    private void ShowBattleGetEquips(List<PlayerData_Equip> playerData_Equips, List<PlayerData_Item> playerData_Items) {
        maxSlotCount = playerData_Equips.Count;
        if (maxSlotCount < 8) {
            maxSlotCount = 8;
        }

        int i = 0;
        // Every existing slot is first reset to shown, with its count and equipment hidden.
        foreach (var item in itemAry_EquipSlot.items) {
            item.SetActive(true);
            item.SetActive_textEquipCount(false);
            item.SetActive_Equip(false);


        }
        // Equipment fills slots from index 0, and items continue at the next index, so both kinds
        // share one row of slots.
        foreach (var item in playerData_Equips) {
            var slot= itemAry_EquipSlot.GetItem(i);

            slot.UpdateEquipUI(item);



            // The lambda captures this iteration's item, so each slot opens the info panel for its
            // own entry.
            slot.Set_OnClick( s=> {
                MonoSingleton<AssetManager>.Instance.
                Open<UIEquipInfo>(new object[] { item, UIEquipInfo.ShowMode.GameOverEquip });
            });

            slot.Set_textEquipCount(item.equipCount);
            slot.SetActive_textEquipCount(true);
            slot.SetIsCanClickEquip(false);


            slot.SetActive(true);

            i++;
        }

        foreach (var item in playerData_Items) {
            var slot = itemAry_EquipSlot.GetItem(i);

            slot.UpdateEquipUI(item);

            slot.Set_OnClick(s => {
                MonoSingleton<AssetManager>.Instance.
                Open<UIEquipInfo>(new object[] { item, UIEquipInfo.ShowMode.GameOverEquip });
            });

            slot.Set_textEquipCount(item.itemCount);
            slot.SetActive_textEquipCount(true);
            slot.SetIsCanClickEquip(false);


            slot.SetActive(true);

            i++;
        }
    }

    // Start is called before the first frame update
    void Start() {
        // Listeners are added in Start, after OnShow has already run InitFind.
        UIEventAdd();
    }

    private void InitFind(Transform transform) {
        // The guard makes the child lookups and the slot list run only on the first show.
        if (btnReceiveAward != null) {
            return;
        }
        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();
        textPrompt = transform.Find("bg/textPrompt").GetComponent<UIText>();
        textCoin = transform.Find("bg/AssetUI/Coin/textCoin").GetComponent<UIText>();
        textExp = transform.Find("bg/AssetUI/Exp/textExp").GetComponent<UIText>();
        textDiamond = transform.Find("bg/AssetUI/Diamond/textDiamond").GetComponent<UIText>();

        btnReceiveAward = transform.Find("bg/btnReceiveAward").GetComponent<UIButton>();
        btnCloseBg = transform.Find("btnCloseBg").GetComponent<UIButton>();
        equipSlotParent = transform.Find("bg/Scroll View/Viewport/equipSlotParent");


        this.itemAry_EquipSlot = new ItemAry<EquipSlot>(this.equipSlotParent);
    }

    private void UIEventAdd() {
        btnReceiveAward.onClick.AddListener(OnClick_btnReceiveAward);
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
    }

    private void OnClick_btnCloseBg() {
        MonoSingleton<AssetManager>.Instance.Close<UICDKeyAward>();
       
        onClose?.Invoke();
    }

    private void OnClick_btnReceiveAward() {
        MonoSingleton<AssetManager>.Instance.Close<UICDKeyAward>();
    }
} /* UICDKeyAward : UIBase */
