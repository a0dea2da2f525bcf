/*
 * Shows the loot screen from BattleDataManager, both when the battle has ended and during it. It
 * displays coin, exp and diamond totals, a prompt chosen from assetGetRate, and slots for the
 * equips and items gathered so far. When the battle has ended, the OK button adds these to
 * PlayerData, clears the battle's cached award, and saves. It then replaces the battle screen with
 * UIMain. During a battle the button only closes the panel.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;
public class UIBattleOverResult : UIBase
{

    private UIText textTitle;
    private UIText textPrompt;
    private UIText textCoin;
    private UIText textExp;
    private UIText textDiamond;
    private Transform equipParent;
    private Transform imgEndTitle;
    private UIButton btnOk;


    private Transform equipSlotParent;
    private ItemAry<EquipSlot> itemAry_EquipSlot;
    private int last_coin;
    private int last_exp;
    private int last_diamond;
    private int maxSlotCount;

    /// <summary>
    /// Prompt colours set in the Inspector: one for the pulsing first-clear notice and one for the
    /// reduced-reward notices.
    /// </summary>
    [SerializeField] private Color color_CanGetFirstAward;
    [SerializeField] private Color color_Prompt;

    public override void OnShow(params object[] args)
    {
        InitFind(transform);
        var bm = BattleDataManager.Instance;
        // isEnd also decides below which of textTitle and imgEndTitle is visible, and whether the
        // prompt is shown at all.
        textTitle.SetText(bm.isEnd ? "恭喜获得" : "战利品");
        last_coin = bm.GetLast_coin();
        last_exp = bm.GetLast_exp();
        last_diamond = bm.GetLast_diamond();
        textCoin.SetText(last_coin.ToString());
        textExp.SetText(last_exp.ToString());
        textDiamond.SetText(last_diamond.ToString());

        textPrompt.enabled = bm.isEnd;
        if (bm.isEnd)
        {
            // Stops any pulse left from an earlier show and resets the scale before a new pulse
            // may start.
            textPrompt.transform.DOKill();
            textPrompt.transform.localScale = Vector3.one;
            // Exact float comparisons: only a rate of exactly 1, 0.6f or 0.3f selects a message.
            if (BattleDataManager.Instance.assetGetRate == 1)
            {
                // The first-clear notice shows only when the map layer has at least one cleared
                // level and its first-finish award is still unclaimed; otherwise the prompt is
                // hidden.
                if (BattleDataManager.Instance.currentMapLayer.succeedLevelCount >= 1 &&!BattleDataManager.Instance.currentMapLayer.isGetFirstFinishAward)
                {
                    textPrompt.SetText("首次通关奖励可在地图选择界面领取！");
                    textPrompt.color = color_CanGetFirstAward;
                    // An endless yoyo between scale 1 and 1.1 every 0.4 seconds; OnClick_btnOk
                    // kills it before the panel closes.
                    textPrompt.transform.DOScale(Vector3.one * 1.1f,0.4f).SetLoops(-1,LoopType.Yoyo);
                }
                else
                {
                    textPrompt.enabled = false;
                }
                

            }
            else if (BattleDataManager.Instance.assetGetRate == 0.6f)
            {
                textPrompt.SetText("还没有击杀过Boss只能获得60%冒险资源");
                textPrompt.color = color_Prompt;
            }
            else if (BattleDataManager.Instance.assetGetRate == 0.3f)
            {
                textPrompt.SetText("英雄阵亡只有30%冒险资源");
                textPrompt.color = color_Prompt;
            }


        }

        imgEndTitle.gameObject.SetActive(bm.isEnd);
        textTitle.gameObject.SetActive(!bm.isEnd);

        ShowBattleGetEquips();
    }

    private void ShowBattleGetEquips()
    {
        // Refreshed before sizing and listing, so the slots and the later save all read the same
        // equip and item lists.
        BattleDataManager.Instance.UpdateLastEquipAndItems();
        // Counts come from the lists just refreshed, so the number of slots matches what is listed
        // and saved.
        maxSlotCount = (BattleDataManager.Instance.last_battleGetEquips.equips.Count +
                BattleDataManager.Instance.last_battleGetItems.items.Count);
        // At least 8 slots are kept even with few rewards. Example: 3 equips and 2 items still
        // give 8 slots, 3 of them empty.
        if (maxSlotCount < 8) { maxSlotCount = 8; }
        itemAry_EquipSlot.UpdateItemCount(maxSlotCount);

        int i = 0;
        // Every slot is first reset to an empty look, so slots beyond the current reward list show
        // blank.
        foreach (var item in itemAry_EquipSlot.items)
        {
            item.SetActive(true);
            item.SetActive_textEquipCount(false);
            item.SetActive_Equip(false);
        }
        foreach (var item in BattleDataManager.Instance.last_battleGetEquips.equips)
        {
            var equipSlot = itemAry_EquipSlot.GetItem(i);
            equipSlot.UpdateEquipUI(item);
            equipSlot.Set_OnClick(s => AssetManager.Instance.Open<UIEquipInfo>(item, UIEquipInfo.ShowMode.GameOverEquip));
            equipSlot.Set_textEquipCount(item.equipCount);
            equipSlot.SetActive_textEquipCount(true);
            equipSlot.SetIsCanClickEquip(false);
            equipSlot.SetActive(true);
            i += 1;
        }
        foreach (var item in BattleDataManager.Instance.last_battleGetItems.items)
        {
            var equipSlot = itemAry_EquipSlot.GetItem(i);
            equipSlot.UpdateEquipUI(item);
            equipSlot.Set_OnClick(s => AssetManager.Instance.Open<UIEquipInfo>(item, UIEquipInfo.ShowMode.GameOverEquip));
            equipSlot.Set_textEquipCount(item.itemCount);
            equipSlot.SetActive_textEquipCount(true);
            equipSlot.SetIsCanClickEquip(false);
            equipSlot.SetActive(true);
            i += 1;
        }
    }

    void Start()
    {
        UIEventAdd();
    }

    private void InitFind(Transform transform)
    {
        // Lookups run once per component: if btnOk is already set, every other field was set with
        // it.
        if (btnOk != null) { return; }
        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();
        textPrompt = transform.Find("bg/textPrompt").GetComponent<UIText>();
        textCoin = transform.Find("bg/AssetUI/Coin/textCoin").GetComponent<UIText>();
        textExp = transform.Find("bg/AssetUI/Exp/textExp").GetComponent<UIText>();
        textDiamond = transform.Find("bg/AssetUI/Diamond/textDiamond").GetComponent<UIText>();
        equipParent = transform.Find("bg/equipParent");
        imgEndTitle = transform.Find("bg/imgEndTitle");
        btnOk = transform.Find("bg/btnOk").GetComponent<UIButton>();
        equipSlotParent = transform.Find("bg/Scroll View/Viewport/equipSlotParent");
        itemAry_EquipSlot = new ItemAry<EquipSlot>(equipSlotParent);
    }

    /// <summary>
    /// Called from Start, so the OK listener is added once per component rather than on each show.
    /// </summary>
    private void UIEventAdd()
    {
        btnOk.onClick.AddListener(OnClick_btnOk);
    }

    private void OnClick_btnOk()
    {
        // During a battle the panel only closes; nothing is saved and the battle's cached award is
        // kept.
        if (BattleDataManager.Instance.isEnd == false)
        {
            AssetManager.Instance.Close<UIBattleOverResult>();
            return;
        }
        Debug.Log("结算保存战斗获取资源到玩家数据");


        PlayerData.coin.Add(last_coin);
        PlayerData.diamond.Add(last_diamond);
        PlayerData.exp.Add(last_exp);
        foreach (var item in BattleDataManager.Instance.last_battleGetItems.items)
        {
            PlayerData.allItems.AddItem(item.itemID, item.itemCount);
        }
        foreach (var item in BattleDataManager.Instance.last_battleGetEquips.equips)
        {
            // AddEquip adds one copy and AddEquipNum adds the rest. Example: a count of 3 means
            // one AddEquip call plus AddEquipNum(2).
            var playerEquip = PlayerData.allEquips.AddEquip(item.equipID);
            int equipCount = item.equipCount;
            if (equipCount > 1)
            {
                playerEquip.AddEquipNum(equipCount - 1);
            }
        }
        //清理缓存
        BattleDataManager.Instance.ClearCacheBattleAward();

        //要求存储
        PlayerData.Save(true);

        textPrompt.transform.DOKill();
        AssetManager.Instance.Close<UIBattleOverResult>();
        // After the save, broadcasts Battle_EndReturnMain, then closes the battle screen and opens
        // UIMain.
        Messenger.Broadcast(MsgKey.Battle_EndReturnMain);
        AssetManager.Instance.Close<UIBattle>();
        AssetManager.Instance.Open<UIMain>();
        
    }


}
