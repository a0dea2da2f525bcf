/*
 * Lobby bag panel that lists the player's equips and items as slots, filtered by equip type tab
 * and by hero. OnShow sets the layout from the static equipInfoShowMode, caches its arguments and
 * fills the slots. The tab toggles and the 'Lobby_OnClose_UIEquipIntensify' message refill the
 * slots through UpdateAllEquip. Clicking a slot opens UIEquipInfo for that equip or item in the
 * same mode. The Test methods change PlayerData and then refill from the cached arguments.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIEquipList : UIBase
{
    /// <summary>
    /// Set by callers before opening, as the lobby bottom bar does. It is read in OnShow and passed
    /// to UIEquipInfo on each slot click.
    /// </summary>
    internal static UIEquipInfo.ShowMode equipInfoShowMode = UIEquipInfo.ShowMode.EquipIntensifyOnly;
    /// <summary>
    /// 大厅装备界面是否能分类
    /// </summary>
    internal static bool isCanClassify = true;
    [Space(8f), SerializeField]
    Transform equipSlotParent;
    [SerializeField]
    UIButton btnClose;

    [SerializeField]
    UIButton btnEquipClassify;

    [SerializeField]
    UIButton btnEquipClassifyCancel;

    [SerializeField]
    Transform bottom;
    Transform tabParent;
    Toggle[] bottomTabs;
    CanvasGroup tabParentCanvasGroup;

    ItemAry<EquipSlot> itemAry_EquipSlots;

    /// <summary>
    /// Kept so that the intensify-close message and the Test methods can refill with the same type
    /// and hero arguments.
    /// </summary>
    private object[] cacheShowParams;
    private int current_equipType;
    private int current_HeroID;

    public override void OnShow(params object[] args)
    {
        // InitFind must run first, because the lines below use tabParentCanvasGroup and
        // UpdateAllEquip uses bottomTabs.
        InitFind();
        cacheShowParams = args;
        // In intensify-only mode the tabs are interactable and the classify button shows, while
        // the close button and bottom bar are hidden. In any other mode, the close button and
        // bottom bar show and the tabs are not interactable.
        var isIntensifyOnly = equipInfoShowMode == UIEquipInfo.ShowMode.EquipIntensifyOnly;
        tabParentCanvasGroup.interactable = isIntensifyOnly;
        btnEquipClassify.gameObject.SetActive(isIntensifyOnly);
        btnEquipClassifyCancel.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(!isIntensifyOnly);
        bottom.gameObject.SetActive(!isIntensifyOnly);


        UpdateAllEquip(args);
    }

    private void OnEnable()
    {
        Messenger.AddListener("Lobby_OnClose_UIEquipIntensify", OnClose_UIEquipIntensify);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("Lobby_OnClose_UIEquipIntensify", OnClose_UIEquipIntensify);
    }

    private void OnClose_UIEquipIntensify()
    {
        // Uses the arguments from the last OnShow, not a tab picked since then.
        UpdateAllEquip(cacheShowParams);
    }

    private void UpdateAllEquip(object[] args)
    {
        //参数
        current_equipType = 0;
        current_HeroID = 0;
        // args[0] is the equip type and args[1] the hero id, and both default to 0. Example: { 2,
        // 7 } selects tab 2 and shows type-2 equips that have no hero or belong to hero 7.
        if (args != null && args.Length > 0)
        {
            current_equipType = (int)args[0];
            if (current_equipType >= 0 && current_equipType < bottomTabs.Length)
            {
                // SetIsOnWithoutNotify keeps OnTog_Tab from firing and starting a second refill. A
                // type outside the tab range leaves the tabs unchanged.
                bottomTabs[current_equipType].SetIsOnWithoutNotify(true);
            }
            if (args.Length > 1)
            {
                current_HeroID = (int)args[1];
            }
        }


        var allEquips = PlayerData.allEquips;
        int index = 0;
        // Slots are sized for every equip plus every item, which covers the unfiltered case.
        // Entries that are filtered out or have zero count leave trailing slots active but empty.
        itemAry_EquipSlots.UpdateItemCount(allEquips.equips.Count + PlayerData.allItems.items.Count);
        foreach (var item in itemAry_EquipSlots.items)
        {
            item.SetActive(true);
            item.SetActive_textEquipCount(false);
            item.SetActive_Equip(false);
        }
        foreach (var item in allEquips.equips)
        {
            // Type 0 means no type filter.
            if (current_equipType > 0)
            {
                if (item.equipType != current_equipType)
                {
                    continue;
                }
            }
            var heroId = item.GetConfig().heroId;
            // Hero-bound equips, with heroId above 0, show only for the hero passed in args, while
            // heroId 0 shows for everyone. With current_HeroID 0, every hero-bound equip is
            // skipped.
            if (heroId > 0)
            {
                if (heroId != current_HeroID)
                {
                    continue;
                }
            }
            if (item.equipCount < 1)
            {
                continue;
            }
            var slot = itemAry_EquipSlots.GetItem(index);
            slot.UpdateEquipUI(item, null, OnClickUp_Equip);
            slot.SetActive_textEquipCount(true);
            slot.SetActive(true);
            index++;
        }

        // Loose items are listed only on the unfiltered type. They come after the equips and
        // continue the same slot index.
        if (current_equipType == 0)
        {
            foreach (var item in PlayerData.allItems.items)
            {
                if (item.itemCount < 1)
                {
                    continue;
                }
                var slot = itemAry_EquipSlots.GetItem(index);
                slot.UpdateEquipUI(item, null, OnClickUp_Item);
                slot.SetActive_textEquipCount(true);
                slot.SetActive(true);
                index++;
            }
        }
    }

    private void OnClickUp_Item(EquipBaseUI equipUI)
    {
        // In intensify-only mode, each click hides the bottom bar before the info panel opens.
        if (equipInfoShowMode == UIEquipInfo.ShowMode.EquipIntensifyOnly)
        {
            bottom.gameObject.SetActive(false);
        }
        // The mode is passed on, so UIEquipInfo opens in the same mode as the list.
        if (equipUI.assetType == Lobby.PlayerAssetType.Item)
        {
            AssetManager.Instance.Open<UIEquipInfo>(equipUI.playerItemData, equipInfoShowMode);
        }
    }

    private void OnClickUp_Equip(EquipBaseUI equipUI)
    {
        if (equipInfoShowMode == UIEquipInfo.ShowMode.EquipIntensifyOnly)
        {
            bottom.gameObject.SetActive(false);
        }
        Debug.Log(equipUI.playerEquipData.GetConfig().equipName);
        if (equipUI.assetType == Lobby.PlayerAssetType.Equip)
        {
            AssetManager.Instance.Open<UIEquipInfo>(equipUI.playerEquipData, equipInfoShowMode);
        }
    }


    void InitFind()
    {
        if (itemAry_EquipSlots != null)
        {
            return;
        }
        tabParent = transform.Find("bottom/tabParent");
        bottomTabs = tabParent.GetComponentsInChildren<Toggle>();
        tabParentCanvasGroup = tabParent.GetComponent<CanvasGroup>();
        itemAry_EquipSlots = new ItemAry<EquipSlot>(equipSlotParent);
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClick_btnClose);

        // Removing all listeners before adding leaves a single handler on each toggle.
        foreach (var item in bottomTabs)
        {
            item.onValueChanged.RemoveAllListeners();
            // The lambda captures the loop's toggle. C# 5 and later give each foreach iteration
            // its own variable, so each handler gets its own toggle.
            item.onValueChanged.AddListener((isOn) => { OnTog_Tab(item, isOn); });
        }
    }

    private void OnTog_Tab(Toggle item, bool isOn)
    {
        // The tab's sibling index is the equip type, e.g. the third child passes type 2. Only that
        // one argument is passed, so the hero id becomes 0 and hero-bound equips are hidden after
        // a tab switch.
        var siblingIndex = item.transform.GetSiblingIndex();
        UpdateAllEquip(new object[] { siblingIndex });
    }

    private void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIEquipList>();
    }

    void Start()
    {

    }


    /// <summary>
    /// Each test helper changes PlayerData, calls InitFind in case OnShow has not run, and then
    /// refills with the cached arguments.
    /// </summary>
    private void TestClearAllEquip()
    {
        PlayerData.allEquips.ClearAllEquips();
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    private void TestGetAllEquip()
    {
        foreach (var item in ConfigManager.Equips)
        {
            PlayerData.allEquips.AddEquip(item.Key);
        }
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    internal void TestAddEquip(int equipID)
    {
        PlayerData.allEquips.AddEquip(equipID);
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    private void TestAddEquip()
    {
        PlayerData.allEquips.AddEquip(1);
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    private void TestAddItem()
    {
        PlayerData.allItems.AddItem((int)BAG_TYPE.STONE, 10);
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    private void TestUpdateShow()
    {
        InitFind();
        UpdateAllEquip(cacheShowParams);
    }

    private void TestSaveData()
    {
        // Only saves the player data; the list is not refreshed.
        PlayerData.Save();
    }
}
