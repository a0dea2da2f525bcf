/*
 * Keeps a player's equipment stacks, redeemed CD keys and claimed achievement task IDs in public
 * lists. Equipment is stacked: a piece whose ID, star level and star exp all match an existing
 * entry raises that entry's equipCount, otherwise it is appended with count 1. EquipWear takes one
 * from a stack and returns a separate count-1 copy that is not put in the list. Each
 * PlayerData_Equip caches its config row from ConfigManager.Equips.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using System.Security.Cryptography;
using Configs;

public class PlayerData_Equips
{
    public List<PlayerData_Equip> equips = new List<PlayerData_Equip>();
    public List<PlayerData_CDKey> cdkeys = new List<PlayerData_CDKey>();
    public List<PlayerData_Achievement> achievements = new List<PlayerData_Achievement>();

    /// <summary>
    /// The ID must exist in ConfigManager.Equips, since the config's equipType is read without a
    /// null check; the new entry starts at count 0 and the overload below adds the first one.
    /// </summary>
    public PlayerData_Equip AddEquip(int equipID, int equipStar = 0, int starExp = 0)
    {
        var data = new PlayerData_Equip() { equipID = equipID };
        var e = data.GetConfig();
        data.equipType = e.equipType;
        data.starLv = equipStar;
        data.starExp = starExp;
        return AddEquip(data);
    }
    public void RemoveEquip(PlayerData_Equip equip)
    {
        equips.Remove(equip);
    }
    internal PlayerData_Equip AddEquip(PlayerData_Equip equipData)
    {
        // Stacks match on all three values: adding ID 5 at star 2, exp 0 twice yields one entry
        // with count 2, while exp 10 would start a second entry.
        var data = equips.FirstOrDefault(item => item.equipID == equipData.equipID
            && item.starLv == equipData.starLv && item.starExp == equipData.starExp);
        if (data != null)
        {
            data.AddEquipNum();
            return data;
        }
        equipData.AddEquipNum();
        equips.Add(equipData);
        return equipData;
    }

    internal void ClearAllEquips()
    {
        equips.Clear();
    }

    internal PlayerData_Equip EquipWear(PlayerData_Equip equipData)
    {
        // The stack keeps its entry even when this takes its count to 0; only RemoveEquip takes an
        // entry out of the list.
        equipData.ReduceEquipNum();

        var data = new PlayerData_Equip() { equipID = equipData.equipID };
        var e = data.GetConfig();
        data.equipType = e.equipType;
        data.starLv = equipData.starLv;
        data.starExp = equipData.starExp;
        data.AddEquipNum();
        return data;
    }

    internal bool IsUsedCDKey(string cdKey)
    {
        return cdkeys.FirstOrDefault(item => item.cdkey == cdKey) != null;
    }

    internal void UseCDKey(string cdKey)
    {
        var cd = new PlayerData_CDKey() { cdkey = cdKey };
        cdkeys.Add(cd);
    }
    /// <summary>
    /// Only the first group with this task type is read; groups created by
    /// Achievement_CacheCompleteTask hold at least one ID, so Max has a value to return.
    /// </summary>
    public int Achievement_GetLastTaskID(int taskType)
    {
        foreach (var item in achievements)
        {
            if (item.taskType == taskType)
            {
                return item.getAwardTaskIDs.Max();
            }
        }
        return 0;
    }
    public int Achievement_GetCompleteTaskCount(int taskType)
    {
        foreach (var item in achievements)
        {
            if (item.taskType == taskType)
            {
                return item.getAwardTaskIDs.Count;
            }
        }
        return 0;
    }
    /// <summary>
    /// IDs are appended without a duplicate check, so caching the same ID twice counts it twice in
    /// Achievement_GetCompleteTaskCount.
    /// </summary>
    public void Achievement_CacheCompleteTask(int taskType, int id)
    {
        foreach (var item in achievements)
        {
            if (item.taskType == taskType)
            {
                item.getAwardTaskIDs.Add(id);
                return;
            }
        }
        var data = new PlayerData_Achievement() { taskType = taskType };
        data.getAwardTaskIDs.Add(id);
        achievements.Add(data);
    }
}
public class PlayerData_Equip
{
    public int equipID;
    public int equipType;

    public int starLv;
    public int starExp;

    public int equipCount;
    private Equip configEquip;

    internal Equip GetConfig()
    {
        // Looks the config up again when nothing is cached or equipID has changed; on a miss
        // TryGetValue leaves the field null, so null is returned and the lookup is retried on the
        // next call.
        if (configEquip == null || configEquip.equipId != equipID)
        {
            ConfigManager.Equips.TryGetValue(equipID, out configEquip);
        }
        return configEquip;
    }

    /// <summary>
    /// The frame sprite is picked by the config's quality, e.g. quality 3 asks for "zhuangbeige-3";
    /// without a config the result is null.
    /// </summary>
    internal Sprite GetEquipFrameSprite()
    {
        var config = GetConfig();
        if (config != null)
            return ScriptableSingleton<GameSettings>.Instance.SA_Equip.GetSprite(string.Format("zhuangbeige-{0}", config.quality));
        else
            return null;
    }
    public void AddEquipNum(int value = 1)
    {
        equipCount += value;
    }
    public void ReduceEquipNum(int value = 1)
    {
        equipCount -= value;
    }
}


public class PlayerData_CDKey
{
    public string cdkey;
}

public class PlayerData_Achievement
{
    public int taskType;
    public List<int> getAwardTaskIDs = new List<int>();
}
