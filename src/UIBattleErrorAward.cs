/*
 * Shows and pays out a reduced share of the award cached in PlayerData.cacheBattleAwardDatas. On
 * show it scales coin, exp and diamond by getRate and unpacks the cached equip and item ids into
 * lists. It then decides which of them go into last_GetEquips and last_GetItems, and lists those
 * in slots. Claiming adds the amounts and goods to PlayerData, marks the cache as no longer
 * claimable, and saves. Closing through the background also runs the static onClose callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;
public class UIBattleErrorAward : UIBase
{
    /// <summary>
    /// Run by OnClick_btnCloseBg after the panel closes; because it is static, one handler serves
    /// every instance.
    /// </summary>
    internal static Action onClose;
    private UIText textTitle;
    private UIText textPrompt;
    private UIText textCoin;
    private UIText textExp;
    private UIText textDiamond;
    private UIButton btnReceiveAward;
    private UIText btnReceiveAward_Text;
    private UIButton btnCloseBg;
    internal PlayerData_Items last_GetItems { get; private set; } = new PlayerData_Items();
    internal PlayerData_Equips last_GetEquips { get; private set; } = new PlayerData_Equips();
    private int last_coin;
    private int last_exp;
    private int last_diamond;
    private int awardEquipID;

    private Transform equipSlotParent;
    private ItemAry<EquipSlot> itemAry_EquipSlot;
    private int maxSlotCount;
    /// <summary>
    /// Share of the cached award granted here. Example: 125 exp becomes (int)75.0 = 75.
    /// </summary>
    private readonly double getRate = 0.6;
    private bool isCanGetAward;
    private BattleDataManager.BattleAwardDatas cacheBattleAwardDatas;
    private List<PlayerData_Equip> playerData_Equips;
    private List<PlayerData_Item> playerData_Items;

    public override void OnShow(params object[] args)
    {
        InitFind(transform);
        // Fresh containers on each show, so grants from an earlier show never carry over.
        last_GetItems = new PlayerData_Items();
        last_GetEquips = new PlayerData_Equips();
        cacheBattleAwardDatas = PlayerData.cacheBattleAwardDatas;
        ShowAwards();
    }

    private void ShowAwards()
    {
        if (cacheBattleAwardDatas == null || cacheBattleAwardDatas.isCanGet == false)//不能领取就关闭自己
        {
            AssetManager.Instance.Close<UIBattleErrorAward>();
            return;
        }
        last_exp = (int)(cacheBattleAwardDatas.exp * getRate);
        last_coin = (int)(cacheBattleAwardDatas.coin * getRate);
        last_diamond = (int)(cacheBattleAwardDatas.diamond * getRate);
        //更新奖励获取数量显示
        textCoin.SetText(last_coin.ToString());
        textExp.SetText(last_exp.ToString());
        textDiamond.SetText(last_diamond.ToString());

        //临时掉落代码
        if (playerData_Equips == null) { playerData_Equips = new List<PlayerData_Equip>(); }
        if (playerData_Items == null) { playerData_Items = new List<PlayerData_Item>(); }
        playerData_Equips.Clear(); playerData_Items.Clear();
        // Each cached id packs an id and a count as id*100000+count, so counts must stay below
        // 100000. Example: 1200003 gives id 12 and count 3.
        foreach (var item in cacheBattleAwardDatas.equipIds)
        {
            int id = item / 100000;
            int count = item % 100000;
            playerData_Equips.Add(new PlayerData_Equip { equipCount = count, equipID = id });
        }
        foreach (var item in cacheBattleAwardDatas.itemIds)
        {
            int id = item / 100000;
            int count = item % 100000;
            playerData_Items.Add(new PlayerData_Item { itemID = id, itemCount = count });
        }
        UpdateLastEquipAndItems();

        ShowBattleGetEquips(last_GetEquips.equips, last_GetItems.items);

        btnReceiveAward_Text.SetText("领取");
        btnReceiveAward.interactable = true;
    }

    /// <summary>
    /// Rebuilds the granted goods from playerData_Items and playerData_Equips, so ShowAwards must
    /// fill those lists first. Each item's count becomes itemCount*getRate truncated, and items
    /// whose result is 0 are dropped. Example: a count of 5 gives 3, and a count of 1 gives 0 and
    /// is skipped.
    /// </summary>
    internal void UpdateLastEquipAndItems()
    {
        last_GetItems.ClearAll();
        last_GetEquips.ClearAllEquips();

        int getCount = 0;//获取的数量
        foreach (var item in playerData_Items)
        {
            getCount = (int)(item.itemCount * getRate);
            if (getCount > 0)
            {
                last_GetItems.AddItem(item.itemID, getCount);
            }
        }
        // rate works as a budget: each granted equip copy costs 1, and while the budget is below 1
        // a random roll against it decides. With getRate 0.6 the first equip is granted 60% of the
        // time. The budget then drops to -0.4 and the loop ends, so at most one copy is granted.
        double rate = getRate;
        foreach (var item in playerData_Equips)
        {
            // The roll is made once: a failed roll ends the payout.
            if (rate < 1)
            {
                if (UnityEngine.Random.value >= rate) { break; }
            }
            // AddEquip returns the entry, so extra copies of the same equip go onto it through
            // AddEquipNum instead of adding new entries.
            PlayerData_Equip addedEquip = last_GetEquips.AddEquip(item.equipID);
            rate -= 1;
            if (rate < 0) { break; }
            int count = item.equipCount;
            if (count > 1)
            {
                int i = count - 1;
                while (i > 0)
                {
                    if (rate < 1)
                    {
                        if (UnityEngine.Random.value >= rate) { continue; }
                    }

                    addedEquip.AddEquipNum(1);
                    i--;
                    rate -= 1;
                    if (rate < 0) { break; }
                }
                if (rate < 0) { break; }
            }

        }
    }

    /// <summary>
    /// First hides the count and equip art on every existing slot. It then fills slots in order,
    /// equips first and items after; each filled slot shows its count and opens UIEquipInfo on
    /// click.
    /// </summary>
    private void ShowBattleGetEquips(List<PlayerData_Equip> playerData_Equips, List<PlayerData_Item> playerData_Items)
    {
        maxSlotCount = (playerData_Equips.Count);
        if (maxSlotCount < 8) { maxSlotCount = 8; }

        int i = 0;
        foreach (var item in itemAry_EquipSlot.items)
        {
            item.SetActive(true);
            item.SetActive_textEquipCount(false);
            item.SetActive_Equip(false);
        }
        foreach (var item in playerData_Equips)
        {
            var equipSlot = itemAry_EquipSlot.GetItem(i);
            equipSlot.UpdateEquipUI(item);
            // The foreach variable is a fresh capture on each pass, so each slot opens the info
            // view for its own entry.
            equipSlot.Set_OnClick(s => AssetManager.Instance.Open<UIEquipInfo>(item, UIEquipInfo.ShowMode.GameOverEquip));
            equipSlot.Set_textEquipCount(item.equipCount);
            equipSlot.SetActive_textEquipCount(true);
            equipSlot.SetIsCanClickEquip(false);
            equipSlot.SetActive(true);
            i += 1;
        }
        foreach (var item in playerData_Items)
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

    /// <summary>
    /// Lookups run once per component: if btnReceiveAward is already set, every other field was set
    /// with it.
    /// </summary>
    private void InitFind(Transform transform)
    {
        if (btnReceiveAward != null) { return; }
        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();
        textPrompt = transform.Find("bg/textPrompt").GetComponent<UIText>();
        textCoin = transform.Find("bg/AssetUI/Coin/textCoin").GetComponent<UIText>();
        textExp = transform.Find("bg/AssetUI/Exp/textExp").GetComponent<UIText>();
        textDiamond = transform.Find("bg/AssetUI/Diamond/textDiamond").GetComponent<UIText>();
        btnReceiveAward = transform.Find("bg/btnReceiveAward").GetComponent<UIButton>();
        btnReceiveAward_Text = transform.Find("bg/btnReceiveAward/btnReceiveAward_Text").GetComponent<UIText>();
        btnCloseBg = transform.Find("btnCloseBg").GetComponent<UIButton>();
        equipSlotParent = transform.Find("bg/Scroll View/Viewport/equipSlotParent");
        itemAry_EquipSlot = new ItemAry<EquipSlot>(equipSlotParent);
    }

    /// <summary>
    /// Called from Start, so listeners are added once per component rather than on each show.
    /// </summary>
    private void UIEventAdd()
    {
        btnReceiveAward.onClick.AddListener(OnClick_btnReceiveAward);
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
    }

    private void OnClick_btnCloseBg()
    {
        AssetManager.Instance.Close<UIBattleErrorAward>();
        onClose?.Invoke();
    }

    private void OnClick_btnReceiveAward()
    {

        Debug.Log("领取异常关卡奖励");
        // Reads the live PlayerData cache, not the cacheBattleAwardDatas copy taken at show time,
        // so a claim made after the panel opened is still caught.
        if (PlayerData.cacheBattleAwardDatas == null) { return; }

        if (PlayerData.cacheBattleAwardDatas.isCanGet == false)
        {
            AssetManager.Instance.Open<UIPrompt>("异常奖励已经不能领取了~");
            return;
        }

        // lastTime is stored before the next step replaces the cache, which would otherwise lose
        // it.
        PlayerData.allMapLevel.lastGetFindErrorAwardTime = PlayerData.cacheBattleAwardDatas.lastTime;

        // Swapping in a cache that cannot be claimed sends any later click to the prompt above
        // instead of paying out again.
        PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas();
        PlayerData.cacheBattleAwardDatas.isCanGet = false;

        //UI按钮不能领取
        btnReceiveAward.interactable = false;

        //保存奖励
        PlayerData.coin.Add(last_coin);
        PlayerData.diamond.Add(last_diamond);
        PlayerData.exp.Add(last_exp);

        btnReceiveAward_Text.SetText("已领取");
        // Equips are added with one AddEquip call per copy.
        foreach (var item in last_GetEquips.equips)
        {
            for (int i = item.equipCount; i > 0; i--)
            {
                PlayerData.allEquips.AddEquip(item.equipID);
            }
        }
        foreach (var item in last_GetItems.items)
        {
            PlayerData.allItems.AddItem(item.itemID, item.itemCount);
        }
        //自动更新资源UI
        Messenger.Broadcast(MsgKey.UpdateTopAssetUI);

        //要求存储
        PlayerData.Save(true);

        AssetManager.Instance.Open<UIPrompt>("<color=yellow>领取成功！</color>");
    }


}
