/*
 * Shows a popup with the rewards from a Task. OnShow looks up the child widgets once, takes the
 * Task from args[0] and calls Refresh. Refresh shows each currency row only for a positive amount,
 * fills pooled slots with the equipment and stone rewards, then starts a coroutine that grows the
 * equipment slots one after another. The light and the background also scale in from zero over
 * anmTime on every show. The OK button closes the window through AssetManager.
 */
using System.Collections;
using System.Collections.Generic;
using Configs;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIAchievementGetResult : UIBase
{
    UIText textDiamond;

    UIText textCoin;

    UIText textExp;

    UIButton btnOk;

    Transform imgLight;

    Transform bg;

    UIText textTitle;

    RectTransform equipSlotParent;

    UIText textAwardMultiplyingPower;

    ItemAry<EquipSlot> itemArySlots;

    Task resultData;

    List<int> listEquipIds;

    int index;

    List<PlayerData_Item> playerData_Items;

    public override void OnShow(params object[] args)
    {
        InitFind(transform);

        // Refresh runs only when a Task is passed; with no args the widgets keep whatever they
        // showed last time.
        if (args != null && args.Length > 0)
        {
            resultData = args[0] as Task;
            Refresh();
        }

        // Both tweens restart from zero scale, so the pop-in plays again each time the window is
        // shown.
        imgLight.localScale = Vector3.zero;
        imgLight.DOScale(Vector3.one, anmTime);

        bg.localScale = Vector3.zero;
        bg.DOScale(Vector3.one, anmTime);

        MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");
    }

    void Refresh()
    {
        // Each currency row is the parent of its text, so a zero or negative amount hides the icon
        // and the number together.
        textDiamond.transform.parent.gameObject.SetActive(resultData.awardDiamond > 0);
        textCoin.transform.parent.gameObject.SetActive(resultData.awardCoin > 0);
        textExp.transform.parent.gameObject.SetActive(resultData.awardExp > 0);
        equipSlotParent.gameObject.SetActive((resultData.awardEquip > 0 || resultData.awardStone > 0));
        // With no currency row visible, the slot row moves up to its anchor origin; otherwise it
        // sits 100 units lower, so a reward of only 50 coins puts the slots at y = -100.
        if (resultData.awardDiamond < 1 && resultData.awardCoin < 1 && resultData.awardExp < 1)
        {
            equipSlotParent.anchoredPosition = Vector2.zero;
        }
        else
        {
            equipSlotParent.anchoredPosition = Vector2.down * 100;
        }

        textAwardMultiplyingPower.enabled = false;

        textExp.SetText(resultData.awardExp.ToString());
        textCoin.SetText(resultData.awardCoin.ToString());
        textDiamond.SetText(resultData.awardDiamond.ToString());

        //装备奖励
        if (listEquipIds == null)
        {
            listEquipIds = new List<int>();
        }
        // The lists are kept between shows and cleared here, so an earlier reward cannot stay in
        // them.
        listEquipIds.Clear();

        // index counts the slots already filled, so the stone slot comes after the equipment slot:
        // with one equipment reward, the stone uses slot 1.
        index = 0;
        // All pooled slots are hidden first, and only the ones filled below are turned back on.
        itemArySlots.SetActiveAll(false);
        if (resultData.awardEquip > 0)
        {
            // Only the single awardEquip id is added, so this loop runs at most once.
            listEquipIds.Add(resultData.awardEquip);
            for (int i = 0; i < listEquipIds.Count; i++)
            {
                int id = listEquipIds[i];
                EquipSlot equipSlot = itemArySlots.GetItem(i);
                // The click closure captures this one-count record, so the info window opens on
                // the same item the slot shows.
                PlayerData_Equip newPlayerData_Equip = new PlayerData_Equip()
                {
                    equipID = id,
                    equipCount = 1,
                };
                equipSlot.UpdateEquipUI(newPlayerData_Equip);
                equipSlot.Set_OnClick((t) =>
                {
                    MonoSingleton<AssetManager>.Instance.Open<UIEquipInfo>(newPlayerData_Equip, UIEquipInfo.ShowMode.GameOverEquip);
                });
                equipSlot.SetIsCanClickEquip(false);
                // Equipment slots start at zero scale and are grown by IE_ShowEquipsAnm; the stone
                // slot is not shrunk here.
                equipSlot.transform.localScale = Vector3.zero;
                equipSlot.gameObject.SetActive(true);
                index++;
            }
        }

        //装备碎片奖励
        if (playerData_Items == null)
        {
            playerData_Items = new List<PlayerData_Item>();
        }
        playerData_Items.Clear();

        if (resultData.awardStone > 0)
        {
            playerData_Items.Add(new PlayerData_Item()
            {
                itemID = (int)BAG_TYPE.STONE,//装备碎片id是1
                itemCount = resultData.awardStone,//装备碎片奖励数量
            });

            foreach (var item in playerData_Items)
            {
                EquipSlot equipSlot = itemArySlots.GetItem(index);
                equipSlot.UpdateEquipUI(item);
                equipSlot.Set_OnClick((t) =>
                {
                    MonoSingleton<AssetManager>.Instance.Open<UIEquipInfo>(item, UIEquipInfo.ShowMode.GameOverEquip);
                });
                // Stones show their count on the slot, for example 5 when awardStone is 5.
                equipSlot.Set_textEquipCount(item.itemCount);
                equipSlot.SetActive_textEquipCount(true);
                equipSlot.SetIsCanClickEquip(false);
                equipSlot.SetActive(true);
                index++;
            }
        }

        // The coroutine starts only after every slot has been filled and sized.
        StartCoroutine(IE_ShowEquipsAnm());
    }
    [SerializeField]
    private float anmTime = 0.3f;
    private void OnDisable()
    {
        textAwardMultiplyingPower.transform.DOKill();
    }

    [SerializeField]
    private float equipShowWaitTime = 0.3f;

    /// <summary>
    /// Each pass starts a scale tween lasting equipShowWaitTime and then waits that same time. With
    /// 0.3 s, the second slot starts growing 0.3 s after the first. The loop stops at whichever is
    /// smaller, the equipment list or the slot pool.
    /// </summary>
    IEnumerator IE_ShowEquipsAnm()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(equipShowWaitTime);
        for (int i = 0; i < listEquipIds.Count && i < itemArySlots.items.Count; i++)
        {
            EquipSlot equipSlot = itemArySlots.items[i];
            equipSlot.transform.DOScale(Vector3.one, equipShowWaitTime);
            yield return waitForSeconds;
        }
        yield return null;
    }

    void InitFind(Transform transform)
    {
        // btnOk marks that the lookups are done, so reopening the window skips every Find.
        if (btnOk != null)
        {
            return;
        }

        textDiamond = transform.Find("bg/AssetUI/diamondBg/textDiamond").GetComponent<UIText>();

        textCoin = transform.Find("bg/AssetUI/coinBg/textCoin").GetComponent<UIText>();

        textExp = transform.Find("bg/AssetUI/expBg/textExp").GetComponent<UIText>();

        btnOk = transform.Find("bg/btnOk").GetComponent<UIButton>();

        imgLight = transform.Find("imgLight");

        bg = transform.Find("bg");

        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();

        equipSlotParent = transform.Find("bg/equipSlotParent").GetComponent<RectTransform>();

        textAwardMultiplyingPower = transform.Find("bg/textAwardMultiplyingPower").GetComponent<UIText>();

        // The ItemAry over equipSlotParent gives the reward slots by index.
        itemArySlots = new ItemAry<EquipSlot>(equipSlotParent);

        // Old listeners are removed before the handler is added, so one click closes the window
        // only once.
        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(OnClick_btnOk);
    }

    void OnClick_btnOk()
    {
        MonoSingleton<AssetManager>.Instance.Close<UIAchievementGetResult>();
    }
    // Use this for initialization
    void Start()
    {

    }
}
