/*
 * Tracks item stacks with one PlayerData_Item per itemID: AddItem either raises an existing stack
 * by addCount or appends a new entry holding addCount. Each item caches its config row from
 * ConfigManager.Items, fetching it again when nothing is cached or itemID has changed, and returns
 * null when the ID is not configured.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using System.Security.Cryptography;
using Configs;

public class PlayerData_Items
{
    public List<PlayerData_Item> items = new List<PlayerData_Item>();

    public void AddItem(int itemID, int addCount = 1)
    {
        // addCount is applied as given, so a negative value lowers an existing stack rather than
        // being refused.
        var data = items.FirstOrDefault(x => x.itemID == itemID);
        if (data != null)
        {
            data.AddItemNum(addCount);
            return;
        }
        var playerData_Item = new PlayerData_Item() { itemID = itemID, itemCount = addCount };
        AddItem(playerData_Item);
    }

    internal void ClearAll()
    {
        items.Clear();
    }

    void AddItem(PlayerData_Item playerData_Item)
    {
        items.Add(playerData_Item);
    }
}
public class PlayerData_Item
{
    public int itemID;
    public int itemCount;
    private Item configItem;

    internal Item GetConfig()
    {
        if (configItem == null || configItem.itemId != itemID)
        {
            ConfigManager.Items.TryGetValue(itemID, out configItem);
        }
        return configItem;
    }

    /// <summary>
    /// Both sprite getters ask for fixed sprite names whatever the item is; the config only decides
    /// whether a sprite or null comes back.
    /// </summary>
    internal Sprite GetEquipFrameSprite()
    {
        var config = GetConfig();
        if (config != null)
            return ScriptableSingleton<GameSettings>.Instance.SA_Equip.GetSprite(string.Format("zhuangbeige-{0}", 1));
        else
            return null;
    }

    internal Sprite GetIconSprite()
    {
        var config = GetConfig();
        if (config != null)
            return ScriptableSingleton<GameSettings>.Instance.SA_Equip.GetSprite("qianghuashi");
        else
            return null;
    }

    public void AddItemNum(int value = 1)
    {
        itemCount += value;
    }
    public void ReduceItemNum(int value = 1)
    {
        itemCount -= value;
    }
}
