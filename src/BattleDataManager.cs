/*
 * Holds the reward and boss state of one battle run in a single static instance, which
 * CreateNewData replaces. The Add methods add to unscaled totals and broadcast a Messenger event
 * for each gain. assetGetRate scales those totals only when they are read back, either by the
 * GetLast methods or by UpdateLastEquipAndItems, which builds the last_ collections. Set_mapConfig
 * must run before GetRandomBoss or GetRandomCombineAwardValue, because both read mapConfig and the
 * boss pools it fills. SaveBattleAward copies the unscaled totals into PlayerData and saves them,
 * and ClearCacheBattleAward resets that record.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleDataManager
{
    /// <summary>
    /// Multiplier applied to totals when they are read out; the default of 1 leaves them unchanged.
    /// </summary>
    internal float assetGetRate = 1;

    /// <summary>
    /// The int cast truncates toward zero, so coin 15.7 at rate 1 gives 15, and coin 9 at rate 0.5
    /// gives 4.
    /// </summary>
    internal int GetLast_coin()
    {
        return (int)(coin * assetGetRate);
    }

    internal int GetLast_diamond()
    {
        return (int)(diamond * assetGetRate);
    }

    internal int GetLast_exp()
    {
        return (int)(exp * assetGetRate);
    }

    /// <summary>
    /// Must be set before CacheCombineAward, which reads its mapLevelLayer.
    /// </summary>
    internal PlayerData_MapLevel currentMapLayer;
    internal int currentHeroID;

    internal bool hasInitSpeedUI = false;

    // 缓存
    private List<int> map_smallBossIds;
    /// <summary>
    /// Working copies of the map's boss id lists, filled by Set_mapConfig so that draws never
    /// change the config; the big and final pools shrink as bosses are drawn.
    /// </summary>
    private List<int> map_bigBossIds;
    private List<int> map_finalBossId;

    internal bool isAutoSelectSkill = true;

    internal Configs.Map mapConfig { get; private set; }
    internal int skillMaxLv { get; private set; }


    public static BattleDataManager Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    /// <summary>
    /// Counts AddEquip calls, so one id added twice counts as 2; it becomes the payout budget in
    /// UpdateLastEquipAndItems.
    /// </summary>
    internal float equipCount { get; private set; }
    internal bool isAutoBattle { get; private set; }

    internal float coin;//战斗中基础货币
    internal float exp;//战斗中基础经验
    internal float diamond;//战斗获得基础钻石

    internal bool isCanClickEnterNextLayer;
    internal byte isShowSelectUI;
    internal bool isEnd;

    internal Configs.Hero currentHeroConfig;
    internal LevelEnemyData current_MonsterData;
    internal HeroBattleData current_HeroData;

    internal int clearBossCount;
    internal bool isKillLastBoss;//是否是最后一个BOSS

    internal int canPromptAdRevive;

    internal PlayerData_Items battleGetItems { get; private set; } = new PlayerData_Items();
    internal PlayerData_Equips battleGetEquips { get; private set; } = new PlayerData_Equips();

    /// <summary>
    /// Scaled payout rebuilt by UpdateLastEquipAndItems; the unscaled battleGet collections above
    /// stay as they are.
    /// </summary>
    internal PlayerData_Items last_battleGetItems { get; private set; } = new PlayerData_Items();
    internal PlayerData_Equips last_battleGetEquips { get; private set; } = new PlayerData_Equips();


    /// <summary>
    /// Record persisted through PlayerData; equipIds and itemIds pack each entry as id * 100000 +
    /// count.
    /// </summary>
    [System.Serializable]
    public class BattleAwardDatas
    {
        public long lastTime;
        public double exp;
        public double coin;
        public double diamond;
        public bool isCanGet;

        public List<int> equipIds = new List<int>();
        public List<int> itemIds = new List<int>();
    }

    private BattleAwardDatas cacheBattleAwardDatas;

    private static BattleDataManager instance;
    internal readonly List<BattleMyCombineAward> myCombineAwards = new List<BattleMyCombineAward>();

    internal int heroReviveCount;
    internal bool hasTargetPathway;
    internal int succeedLayer;

    /// <summary>
    /// Replaces the static instance, so all state from the previous battle is dropped; one ad
    /// revive prompt starts available.
    /// </summary>
    public static BattleDataManager CreateNewData()
    {
        instance = new BattleDataManager();
        instance.canPromptAdRevive = 1;
        return instance;
    }

    /// <summary>
    /// The broadcast carries the amount added, not the new total.
    /// </summary>
    internal void AddExp(int monsterExp)
    {
        exp += monsterExp;
        Messenger.Broadcast("Battle_OnAddExp", monsterExp);
    }

    internal void AddCoin(int layerCoin)
    {
        coin += layerCoin;
        Messenger.Broadcast("Battle_OnAddCoin", layerCoin);
    }

    internal void AddDiamond(int diamond)
    {
        this.diamond += diamond;
        Messenger.Broadcast("Battle_OnAddDiamond", diamond);
    }

    /// <summary>
    /// Records the layer current at caching time; currentMapLayer must not be null.
    /// </summary>
    internal void CacheCombineAward(Configs.CombineAward combineAward)
    {
        myCombineAwards.Add(new BattleMyCombineAward { combineAward = combineAward, levelLayer = currentMapLayer.mapLevelLayer });
    }

    internal void StartAutoBattleTime()
    {
        isAutoBattle = true;
        Messenger.Broadcast("Battle_StartAuto");
    }

    internal void StopAutoBattleTime()
    {
        isAutoBattle = false;
        Messenger.Broadcast("Battle_StopAuto");
    }

    /// <summary>
    /// Uses the first two entries of combineAwardRate as the min and max of Unity's float
    /// Random.Range.
    /// </summary>
    internal float GetRandomCombineAwardValue()
    {
        return Random.Range(Instance.mapConfig.combineAwardRate[0], Instance.mapConfig.combineAwardRate[1]);
    }

    internal void Set_mapConfig(Configs.Map map)
    {
        mapConfig = map;
        map_smallBossIds = new List<int>(mapConfig.smallBossIds);
        map_bigBossIds = new List<int>(mapConfig.bigBossIds);
        map_finalBossId = new List<int>(mapConfig.finalBossId);

        // Highest skillLv across all ConfigManager.SkillLvs entries; LINQ Max throws if that table
        // is empty.
        skillMaxLv = ConfigManager.SkillLvs.Max(item => item.Value.skillLv);
    }

    internal Configs.Boss GetRandomBoss(int levelNum, out int bossBaseLayer, out int bossTypeIndex)
    {
        // Scans from the last index down, so the highest index whose layer divides levelNum wins,
        // and that index is the boss type; with bossLayers {5, 10, 50} and levelNum 20, index 2
        // fails (20 % 50) and index 1 matches, giving a big boss on base layer 10.
        List<int> list = new List<int>(BattleDataManager.Instance.mapConfig.bossLayers);
        bossBaseLayer = 0;
        bossTypeIndex = 0;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            int bossBaseLv = list[i];
            if (levelNum % bossBaseLv == 0)
            {
                bossTypeIndex = i;
                bossBaseLayer = bossBaseLv;
                int bossID = GetRandomBossID(bossTypeIndex);

                // An empty pool ends the search at once with null, and lower types are not tried.
                if (bossID == 0)
                {
                    return null;
                }

                foreach (var item in ConfigManager.Bosss)
                {
                    if (item.Value.bossId == bossID)
                    {
                        return item.Value;
                    }
                }
            }
        }
        // Reached when no layer divides levelNum, or when no drawn id is found in
        // ConfigManager.Bosss.
        return null;
    }

    internal int GetRandomBossID(int bossType)
    {
        // Small bosses are drawn without removal and can repeat, while big and final bosses are
        // removed and appear at most once per map; any other type yields 0.
        if (bossType == 0)
        {
            return RandomListItemAndRemove(map_smallBossIds, false);
        }
        else if (bossType == 1)
        {
            return RandomListItemAndRemove(map_bigBossIds);
        }
        else if (bossType == 2)
        {
            return RandomListItemAndRemove(map_finalBossId);
        }
        return 0;
    }

    private int RandomListItemAndRemove(List<int> list, bool isRemove = true)
    {
        if (list == null || list.Count <= 0)
        {
            return 0;
        }

        // The int overload excludes its max, so the index lies in [0, Count).
        int index = Random.Range(0, list.Count);
        int itemID = list[index];
        if (isRemove)
        {
            // Removes only the first matching value, so a duplicated id stays drawable.
            list.Remove(itemID);
        }
        return itemID;
    }

    internal void AddItem(int itemId, int itemCount)
    {
        battleGetItems.AddItem(itemId, itemCount);
        Messenger.Broadcast("Battle_OnAdd_Item", itemId, itemCount);
    }

    internal void AddEquip(int equipID)
    {
        battleGetEquips.AddEquip(equipID, 0, 0);
        Messenger.Broadcast("Battle_OnAdd_Equip", equipID);
        equipCount++;
    }

    internal void UpdateLastEquipAndItems()
    {
        last_battleGetItems.ClearAll();
        last_battleGetEquips.ClearAllEquips();

        int itemCount = 0;
        foreach (var item in Instance.battleGetItems.items)
        {
            // Counts are scaled and truncated, and entries that reach 0 are dropped; count 3 at
            // rate 0.5 pays 1, and count 1 at rate 0.5 pays nothing.
            itemCount = (int)(item.itemCount * Instance.assetGetRate);
            if(itemCount > 0)
            {
                last_battleGetItems.AddItem(item.itemID, itemCount);
            }
        }

        // The budget is whole equips plus a fractional chance; with equipCount 4 at rate 0.5 it is
        // 2.0, the first two single equips are paid, and the third sees 0 and stops; with 2.5, the
        // third gets a 50% roll.
        float validEquipCount = Instance.equipCount * Instance.assetGetRate;
        foreach (PlayerData_Equip equip in Instance.battleGetEquips.equips)
        {
            if (validEquipCount >= 1 || Random.value < validEquipCount)
            {
                PlayerData_Equip tempEquip = last_battleGetEquips.AddEquip(equip.equipID, 0, 0);
                validEquipCount--;
                // The budget goes negative only after a fractional roll has paid, for example 0.5
                // - 1 = -0.5, so payout stops there.
                if (validEquipCount < 0f)
                {
                    break;
                }

                int count = equip.equipCount;
                if (count > 1)
                {
                    // count - 1 是因为 创建 PlayerData_Equip 的时候 已经赋值为 1 了 一开始就出去的这几件装备
                    int remain = count - 1;
                    // This loop exits by paying out every copy or by exhausting validEquipCount;
                    // a fractional budget gets one roll, and a miss spends it.
                    while (remain > 0)
                    {
                        if (validEquipCount <= 0f)
                        {
                            break;
                        }
                        if (validEquipCount >= 1 || Random.value < validEquipCount)
                        {
                            tempEquip.AddEquipNum(1);
                            remain--;
                            validEquipCount--;
                            if (validEquipCount < 0f)
                            {
                                break;
                            }
                        }
                        else
                        {
                            validEquipCount = 0f;
                        }
                    }
                    // Carries the stop from the inner loop out to the outer equip loop.
                    if (validEquipCount < 0f)
                    {
                        break;
                    }
                }
            }
            else
            {
                // The fractional chance is rolled once; a miss pays nothing more.
                break;
            }
        }
    }

    /// <summary>
    /// Stores the raw totals and collections, not the scaled last_ ones.
    /// </summary>
    internal void SaveBattleAward()
    {
        if (cacheBattleAwardDatas == null)
        {
            cacheBattleAwardDatas = new BattleAwardDatas();
        }

        cacheBattleAwardDatas.isCanGet = true;
        cacheBattleAwardDatas.exp = exp;
        cacheBattleAwardDatas.coin = coin;
        cacheBattleAwardDatas.diamond = diamond;

        cacheBattleAwardDatas.equipIds.Clear();
        foreach (PlayerData_Equip equip in battleGetEquips.equips)
        {
            // Equip id 12 with count 3 packs to 1200003; decoding it relies on counts staying
            // below 100000.
            int key = equip.equipID * 100000 + equip.equipCount;
            cacheBattleAwardDatas.equipIds.Add(key);
        }

        cacheBattleAwardDatas.itemIds.Clear();
        foreach (PlayerData_Item item in battleGetItems.items)
        {
            int key = item.itemID * 100000 + item.itemCount;
            cacheBattleAwardDatas.itemIds.Add(key);
        }

        // Millisecond timestamp taken from local DateTime.Now.
        cacheBattleAwardDatas.lastTime = TimeSpanHelp.GetTimeStampMilliseconds(System.DateTime.Now);

        PlayerData.cacheBattleAwardDatas = this.cacheBattleAwardDatas;
        PlayerData.Save(true);
    }

    internal void ClearCacheBattleAward()
    {
        PlayerData.cacheBattleAwardDatas = new BattleAwardDatas();
        PlayerData.cacheBattleAwardDatas.isCanGet = false;
        // PlayerData and this manager now share one record, so a later SaveBattleAward fills that
        // same object.
        this.cacheBattleAwardDatas = PlayerData.cacheBattleAwardDatas;
    }
}

/// <summary>
/// Pairs a cached combine award with the map layer it was earned on.
/// </summary>
public class BattleMyCombineAward
{
    public int levelLayer;
    public Configs.CombineAward combineAward;
}
