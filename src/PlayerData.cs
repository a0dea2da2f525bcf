/*
 * Player state is held as static fields, and those tagged with SaveField form the saved profile.
 * InitNewPlayerData seeds a fresh profile from the config tables. InitRuntimeData then builds
 * per-hero lobby data from the loaded hero list, and GetHeroLobbyData reads and extends that
 * cache. The skill helpers scan the hero skill level table from its last row down.
 * PlayerData_BattleAD keeps per-day ad counters that reset on a new local calendar day or when the
 * clock goes backwards. PlayerData_Currency checks a balance before spending and broadcasts
 * "UpdateTopAssetUI" after a change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


#region PlayerData

public class PlayerData : Saveable<PlayerData>
{
    public static string DontSaveField = "Test";
    [SaveField(DefaultValue = 10)]
    public static int Lv = 12;
    [SaveField]
    public static float FloatValue = 2233.4f;
    [SaveField(DefaultValue = "DefaultStringValue")]
    public static string StringValue = "TestString";
    [SaveField]
    public static double DoubleValue = 443.2;
    [SaveField]
    public static bool BoolValue = false;
    [SaveField]
    public static int currentSelectedHeroID = 0;
    [SaveField]
    public static int lookAdCount = 0;//观看视频广告成功次数

    [SaveField]
    public static List<CollectionItem> TestList = new List<CollectionItem>();
    [SaveField]
    public static Dictionary<int, CollectionItem> TestDict = new Dictionary<int, CollectionItem>();
    [SaveField]
    public static Dictionary<string, CollectionItem> TestStringDict = new Dictionary<string, CollectionItem>();
    [SaveField]
    public static Dictionary<RuntimeMode, CollectionItem> TestEnumDict = new Dictionary<RuntimeMode, CollectionItem>();

    [SaveField]
    public static PlayerData_Currency coin = new PlayerData_Currency();
    [SaveField]
    public static PlayerData_Currency exp = new PlayerData_Currency();
    [SaveField]
    public static PlayerData_Currency diamond = new PlayerData_Currency();
    [SaveField]
    public static PlayerData_AllHero allHero = new PlayerData_AllHero();
    [SaveField]
    public static PlayerData_AllMapLevel allMapLevel = new PlayerData_AllMapLevel();

    [SaveField]
    public static PlayerData_Equips allEquips = new PlayerData_Equips();
    [SaveField]
    public static PlayerData_Items allItems = new PlayerData_Items();
    [SaveField]
    public static PlayerData_Shops shops = new PlayerData_Shops();

    [SaveField]
    public static PlayerData_BattleAD battleAD = new PlayerData_BattleAD();
    [SaveField]
    [System.ComponentModel.DefaultValue(1)]
    public static int currentSelectedMapID = 1;
    [SaveField]
    public static BattleDataManager.BattleAwardDatas cacheBattleAwardDatas = null;
    [SaveField]
    public static bool isMonsterAttributeSwitch = false;//是否解锁怪物属性查看

    public static void InitNewPlayerData()
    {
        // Starting balances are 200 coin, 200 exp and 10 diamond. Fresh currency objects replace
        // any earlier ones rather than having their values set.
        coin = new PlayerData_Currency() { value = 200 };
        exp = new PlayerData_Currency() { value = 200 };
        diamond = new PlayerData_Currency() { value = 10 };

        allHero = new PlayerData_AllHero();
        foreach (var item in ConfigManager.Heros)
        {
            // Heroes that cost diamonds to unlock are skipped, so a new player owns only the free
            // heroes.
            if (item.Value.unlockCostDiamond > 0) continue;
            allHero.AddHero(item.Value.heroId);
        }

        allMapLevel = new PlayerData_AllMapLevel();
        foreach (var item in ConfigManager.Maps)
        {
            if (item.Value.unlockCostDiamond > 0) continue;
            // A map is added only if it is free and has no preceding map, so only the first map of
            // each chain starts unlocked.
            if (item.Value.preMapId > 0) continue;
            allMapLevel.AddMap(item.Value.mapId);
        }

        // The selected hero is the first entry of ConfigManager.Heros in enumeration order,
        // independent of the unlock filter above.
        currentSelectedHeroID = ConfigManager.Heros.FirstOrDefault().Value.heroId;
    }

    /// <summary>
    /// Keyed by heroId. It stays null until InitRuntimeData runs, and GetHeroLobbyData needs it to
    /// exist.
    /// </summary>
    internal static Dictionary<int, HeroLobbyData> runtime_heroLobbyDatas { get; private set; }
    public static void InitRuntimeData()
    {
        // Each call rebuilds the cache from scratch. Dictionary.Add throws if allHero.heros holds
        // the same heroId twice.
        runtime_heroLobbyDatas = new Dictionary<int, HeroLobbyData>();
        foreach (var playerData_hero in allHero.heros)
        {
            HeroLobbyData heroLobbyData = new HeroLobbyData();
            heroLobbyData.Set_heroEquips(playerData_hero.heroEquips);
            heroLobbyData.UpdateLastData(playerData_hero.heroId, playerData_hero.heroLv);
            runtime_heroLobbyDatas.Add(playerData_hero.heroId, heroLobbyData);
        }
    }

    public static HeroLobbyData GetHeroLobbyData(int heroId)
    {
        // On a cache miss the entry is built the same way as in InitRuntimeData and then cached,
        // so heroes added after initialisation still get lobby data. A hero the player does not
        // own gives null.
        if (runtime_heroLobbyDatas.ContainsKey(heroId))
        {
            return runtime_heroLobbyDatas[heroId];
        }
        else
        {
            PlayerData_Hero playerData_hero = allHero.GetHero(heroId);
            if (playerData_hero != null)
            {
                HeroLobbyData heroLobbyData = new HeroLobbyData();
                heroLobbyData.Set_heroEquips(playerData_hero.heroEquips);
                heroLobbyData.UpdateLastData(playerData_hero.heroId, playerData_hero.heroLv);
                runtime_heroLobbyDatas.Add(playerData_hero.heroId, heroLobbyData);
                return heroLobbyData;
            }
            else
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Walks rows from Count down to 1 and returns the skillLv of the first row, that is the
    /// highest row, whose requirement for slot skill_Count the hero level meets. For example, if
    /// row 3 needs level 20 and row 2 needs level 10, a level 15 hero gets row 2's skillLv. The
    /// result is 0 when no row qualifies or skill_Count is outside 1 to 5.
    /// </summary>
    internal static int GetSkillLv(HeroLvData heroLvData, int skill_Count)
    {
        for (int i = ConfigManager.HeroSkillLvs.Count; i >= 1; i--)
        {
            Configs.HeroSkillLv skillLv = ConfigManager.HeroSkillLvs[i];
            if (skill_Count == 1 && heroLvData.heroLv >= skillLv.skill1NeedHeroLv)
            {
                return skillLv.skillLv;
            }
            if (skill_Count == 2 && heroLvData.heroLv >= skillLv.skill2NeedHeroLv)
            {
                return skillLv.skillLv;
            }
            if (skill_Count == 3 && heroLvData.heroLv >= skillLv.skill3NeedHeroLv)
            {
                return skillLv.skillLv;
            }
            if (skill_Count == 4 && heroLvData.heroLv >= skillLv.skill4NeedHeroLv)
            {
                return skillLv.skillLv;
            }
            if (skill_Count == 5 && heroLvData.heroLv >= skillLv.skill5NeedHeroLv)
            {
                return skillLv.skillLv;
            }
        }
        return 0;
    }
    /// <summary>
    /// 达到下一等级技能，需要多少英雄等级
    /// </summary>
    internal static int GetSkillLvNeedHeroLv(HeroLvData heroLvData, int skill_Count, int targetSkillLv)
    {
        // Returns the slot's required hero level from the last row whose skillLv equals
        // targetSkillLv. The result is -1 when no row matches or skill_Count is outside 1 to 5.
        for (int i = ConfigManager.HeroSkillLvs.Count; i >= 1; i--)
        {
            Configs.HeroSkillLv skillLv = ConfigManager.HeroSkillLvs[i];
            if (skillLv.skillLv== targetSkillLv)
            {
                if (skill_Count == 1)
                {
                    return skillLv.skill1NeedHeroLv;
                }
                if (skill_Count == 2)
                {
                    return skillLv.skill2NeedHeroLv;
                }
                if (skill_Count == 3)
                {
                    return skillLv.skill3NeedHeroLv;
                }
                if (skill_Count == 4)
                {
                    return skillLv.skill4NeedHeroLv;
                }
                if (skill_Count == 5)
                {
                    return skillLv.skill5NeedHeroLv;
                }
            }
        }
        return -1;
    }

    internal static int CacheLookAdSucceedNum()
    {
        // Adds one and returns the new total. Because the field is a SaveField, the count carries
        // over with the profile.
        lookAdCount += 1;
        return lookAdCount;
    }

    internal static void ClearAllData()
    {
        // DeleteAll removes every PlayerPrefs key, not only these fields, and leaves the static
        // values in memory unchanged.
        UnityEngine.PlayerPrefs.DeleteAll();
    }

    internal static bool isNewPlayer = false;
}

public class CollectionItem
{
    public int Id;
    public string Name;
}
#endregion

public class PlayerDataChange
{
}
/// <summary>
/// Per-day ad counters for battle speed and auto mode. Init must run after loading so the list has
/// its slots and the daily reset is applied.
/// </summary>
public class PlayerData_BattleAD
{
    /// <summary>
    /// One count per speed option, indexed by Battle_OnClickSpeed. The NormalSpeed slot is held at
    /// 1 after padding or a reset.
    /// </summary>
    public List<int> battleSpeed_AdCounts = new List<int>();
    public int battleAuto_AdCount = 0;

    public long lastResetTime = 0;
    private string errorInfo;

    public void Init()
    {
        errorInfo = "";
        // Pads the list up to four entries and leaves longer lists as they are. When padding
        // reaches the NormalSpeed slot it is set to 1, so an empty list becomes zeros with a 1 at
        // that index.
        while (battleSpeed_AdCounts.Count < 4)
        {
            battleSpeed_AdCounts.Add(0);
            if (battleSpeed_AdCounts.Count == (int)Battle_OnClickSpeed.NormalSpeed + 1)
            {
                battleSpeed_AdCounts[(int)Battle_OnClickSpeed.NormalSpeed] = 1;
            }
        }

        // A zero stamp means counters were never reset, as on a first run, so they are reset and
        // stamped now.
        if (lastResetTime == 0)
        {
            ResetAllAdNum();
            UpdateLastResetTime();
        }
        else
        {
            var lastTime = TimeSpanHelp.GetDateTimeMilliseconds(lastResetTime);
            var datetime = System.DateTime.Now;
            var nowStamp = TimeSpanHelp.GetTimeStampMilliseconds(datetime);
            // A current time earlier than the stored stamp sets the error flag, resets the
            // counters and stamps the current time. HasErrorTime reports this until the next Init
            // clears errorInfo.
            if (nowStamp < lastResetTime)
            {
                errorInfo = "时间异常！";
                ResetAllAdNum();
                UpdateLastResetTime();
            }

            // Compares year, month and day in local time, so counters reset once per calendar day
            // rather than every 24 hours.
            if (datetime.Year != lastTime.Year || datetime.Month != lastTime.Month || datetime.Day != lastTime.Day)
            {
                ResetAllAdNum();
                UpdateLastResetTime();
            }
        }
    }

    private void ResetAllAdNum()
    {
        battleAuto_AdCount = 0;
        for (var i = 0; i < battleSpeed_AdCounts.Count; i++)
        {
            battleSpeed_AdCounts[i] = i == (int)Battle_OnClickSpeed.NormalSpeed ? 1 : 0;
        }
    }
    private void UpdateLastResetTime()
    {
        lastResetTime = TimeSpanHelp.GetTimeStampMilliseconds(System.DateTime.Now);
    }

    public void AddLookSpeedAd(int index)
    {
        // Index 0 is never counted, and out-of-range indexes are ignored.
        if (index > 0 && index < battleSpeed_AdCounts.Count)
        {
            battleSpeed_AdCounts[index] += 1;
        }
    }

    /// <summary>
    /// 是否有时间异常
    /// </summary>
    public bool HasErrorTime()
    {
        return !string.IsNullOrEmpty(errorInfo);
    }
}

[System.Serializable]
public class PlayerData_Currency
{
    public long value = 0;

    /// <summary>
    /// Compares against the absolute cost, so a negative cost is checked as if it were positive.
    /// </summary>
    public bool IsCanCost(long costValue)
    {
        return value >= Mathf.Abs(costValue);
    }

    public bool Cost(int costValue, System.Action<bool> actionCostResult = null)
    {
        bool canCost = IsCanCost(costValue);
        if (canCost)
        {
            // The absolute cost is subtracted, matching the check in IsCanCost.
            value -= Mathf.Abs(costValue);
            if (value < 0) value = 0;
            if (actionCostResult != null)
            {
                // The callback runs before the UI broadcast. On failure it receives false and no
                // broadcast is sent.
                actionCostResult(canCost);
            }
            Messenger.Broadcast("UpdateTopAssetUI");
        }
        else
        {
            if (actionCostResult != null)
            {
                actionCostResult(false);
            }
            Debug.Log("货币不足");
        }
        return canCost;
    }

    /// <summary>
    /// The absolute value is added, so a negative amount still increases the balance. Passing
    /// isNotify false skips the UI refresh, for example when several additions are made in a row.
    /// </summary>
    internal void Add(int addValue, bool isNotify = true)
    {
        value += Mathf.Abs(addValue);
        if (isNotify)
        {
            Messenger.Broadcast("UpdateTopAssetUI");
        }
    }


}
