/*
 * Builds enemy and boss stats for a level layer and applies hero damage to them. The factory
 * methods compute scaled stats once into lastEnemyData and keep a copy in cacheLastEnemyData.
 * UpdateDatas then rebuilds lastEnemyData from that copy plus battle gains, buffs and debuffs, so
 * repeated updates do not compound. GetRandomBoss picks a boss config for a layer, which
 * CreateNewBossData then scales. Both factories read BattleDataManager.Instance.mapConfig, so it
 * must be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Per-enemy battle state; lastEnemyData is also what the hero's damage methods read for crit and
/// addDamage.
/// </summary>
[System.Serializable]
public class LevelEnemyData
{
  public BaseEnemyData baseEnemyData;
  public BaseEnemyData layerGrowthEnemyData;
  /// <summary>
  /// Only set by CreateNewMonsterData; the boss factory leaves it null.
  /// </summary>
  [SerializeField] private BaseEnemyData bossNumGrowthAttributesED;
  public BaseRoleData battleGetRoleData = new BaseRoleData();
  public BaseRoleData battleGetRoleDataRatio = new BaseRoleData();
  // 最终面板
  public BaseEnemyData lastEnemyData;
  public Configs.Monster monsterConfig { get; private set; }
  /// <summary>
  /// The unbuffed base that UpdateDatas rebuilds from; HP changes go to lastEnemyData only.
  /// </summary>
  [SerializeField] protected BaseEnemyData cacheLastEnemyData;
  internal Sprite iconSprite;

  /// <summary>
  /// 怪物这里保存一份
  /// </summary>
  internal readonly BuffDatas buffDatas = new BuffDatas();
  /// <summary>
  /// buff合集
  /// </summary>
  [SerializeField] private BaseEnemyData buffDataSumValue = new BaseEnemyData();
  [SerializeField] private BaseEnemyData buffDataRateSumValue = new BaseEnemyData();

  /// <summary>
  /// 怪物这里保存一份
  /// </summary>
  internal readonly DebuffDatas debuffDatas = new DebuffDatas();
  /// <summary>
  /// debuff合集
  /// </summary>
  [SerializeField] private BaseEnemyData debuffDataSumValue = new BaseEnemyData();
  [SerializeField] private BaseEnemyData debuffDataRateSumValue = new BaseEnemyData();

  // 临时测试参数
  private BaseRoleData testSetDataValues = new BaseRoleData();

  /// <summary>
  /// 怪物战斗中一些状态
  /// </summary>
  public readonly RoleStatusDatas enemyStatusDatas = new RoleStatusDatas();



  public bool isDie { get; private set; }

  /// <summary>
  /// Returns null when the monster table is missing or the id is not found.
  /// </summary>
  public static LevelEnemyData CreateNewMonsterData(int monsterID, int levelLayer)
  {
    var monsters = ConfigManager.Monsters;
    if (monsters == null) { return null; }
    // A missing id leaves monsterConfig null, and the null check below handles it.
    monsters.TryGetValue(monsterID, out Configs.Monster monsterConfig);
    if (monsterConfig != null)
    {

      LevelEnemyData eData = new LevelEnemyData();
      eData.monsterConfig = monsterConfig;

      eData.baseEnemyData = new BaseEnemyData();
      eData.baseEnemyData.SetData(monsterConfig.initAttributes);

      eData.layerGrowthEnemyData = new BaseEnemyData();
      eData.layerGrowthEnemyData.SetData(monsterConfig.layerGrowthAttributes);

      eData.bossNumGrowthAttributesED = new BaseEnemyData();
      eData.bossNumGrowthAttributesED.SetData(monsterConfig.bossNumGrowthAttributes);

      BaseEnemyData _BaseEnemyData;
      BaseRoleData lastEnemyData;
      // lastEnemyData and _BaseEnemyData are the same object, so writes through either name change
      // the same stats.
      lastEnemyData = eData.lastEnemyData = _BaseEnemyData = new BaseEnemyData();

      // Example with levelLayer 7 and a first boss layer of 5: growthLayers is 6 and (int)(7 /
      // 5.0) is 1, giving init + 6 * layerGrowth + 1 * bossNumGrowth.
      int growthLayers = levelLayer - 1;
      double bossBaseLayerM = BattleDataManager.Instance.mapConfig.bossLayers[0];
      double monsterAttrRate = BattleDataManager.Instance.mapConfig.monsterAttrRate;
      eData.cacheLastEnemyData = new BaseEnemyData();
      for (int i = 0; i < monsterConfig.initAttributes.Length; i++)
      {
        // Config index i maps to stat slot i + 1, so slot 0 is filled afterwards from slot 1.
        _BaseEnemyData[i + 1] = monsterConfig.initAttributes[i] + growthLayers * monsterConfig.layerGrowthAttributes[i] + (int)(levelLayer / bossBaseLayerM) * monsterConfig.bossNumGrowthAttributes[i];
        // This scales the value just written, and the cache below copies the scaled value.
        lastEnemyData[i + 1] *= monsterAttrRate;
        eData.cacheLastEnemyData[i + 1] = _BaseEnemyData[i + 1];
      }
      // The cache gets slot 0 as well, but ClampAll below runs only on lastEnemyData, not on the
      // cache.
      _BaseEnemyData[0] = _BaseEnemyData[1];
      eData.cacheLastEnemyData[0] = _BaseEnemyData[1];

      _BaseEnemyData.ClampAll();

      return eData;
    }
    return null;
  }

  /// <summary>
  /// Must be called every frame; AttackTime is created lazily here because the factories do not
  /// create it.
  /// </summary>
  internal void Update(float deltaTime)
  {
    // 更新怪物的CD
    if (lastEnemyData.attackTime == null)
    {
      lastEnemyData.attackTime = new AttackTime();
      lastEnemyData.attackTime.atkIntervalTime = lastEnemyData.Attack_Interval();
    }
    lastEnemyData.attackTime.UpdateAtkCD(deltaTime);
    enemyStatusDatas.UpdateTime(deltaTime);
  }

  /// <summary>
  /// Each stat is cache + battle flat + cache * battle ratio + buff flat + cache * buff rate +
  /// debuff flat + cache * debuff rate. A cache of 100 with a buff rate of 0.2 gives 120 on every
  /// call, never 144.
  /// </summary>
  internal void UpdateDatas()
  {
    // 更新自己最终属性
    /*
      lastAtt = cacheLastAtt + battleGetAtt + buff效果
     */
    buffDataSumValue.ClearData();
    buffDataRateSumValue.ClearData();
    foreach (var item in buffDatas.buffs)
    {
      // A valueOrRate of exactly 1 is a flat amount; anything else is a rate.
      if (item.valueOrRate == 1)
      {
        buffDataSumValue[item.type] += item.buffValue;
      }
      else
      {
        buffDataRateSumValue[item.type] += item.buffValue;
      }
    }

    debuffDataSumValue.ClearData();
    debuffDataRateSumValue.ClearData();
    foreach (var item in debuffDatas.debuffs)
    {
      if (item.valueOrRate == 1)
      {
        debuffDataSumValue[item.type] += item.debuffValue;
      }
      else
      {
        debuffDataRateSumValue[item.type] += item.debuffValue;
      }
    }

    // Slot 0 is not rebuilt here, so the current HP kept there survives the update.
    for (int i = 1; i <= 12; i++)
    {
      lastEnemyData[i] =
        cacheLastEnemyData[i] + battleGetRoleData[i]
        + cacheLastEnemyData[i] * battleGetRoleDataRatio[i]
        + buffDataSumValue[i] + cacheLastEnemyData[i] * buffDataRateSumValue[i]
        + debuffDataSumValue[i] + cacheLastEnemyData[i] * debuffDataRateSumValue[i];
    }

    // Test offsets only take effect in Debug mode and are applied before clamping.
    if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Debug)
    {
      for (int i = 1; i < 13; i++)
      {
        lastEnemyData[i] += testSetDataValues[i];
      }
    }

    lastEnemyData.ClampAll();

    // 怪物攻击速度
    if (lastEnemyData.attackTime == null)
    {
      lastEnemyData.attackTime = new AttackTime();
    }
    // The attack interval is recomputed from the clamped stats on every update.
    lastEnemyData.attackTime.atkIntervalTime = lastEnemyData.Attack_Interval();
  }
  internal void SetTestParam(int type, double value)
  {
    testSetDataValues[type] += value;
  }
  /// <summary>
  /// 怪物受到伤害
  /// </summary>
  /// <param name="heroLevelData"></param>
  /// <returns></returns>
  public BeHurtInfo BeHurt(HeroBattleData heroLevelData)
  {
    // 获取英雄属性
    BaseRoleData pData = heroLevelData.battleLastRoleData;

    BeHurtInfo hurtInfo = new BeHurtInfo();

    // On a dodge the event gets a result with only isDodge set, and HP is left unchanged.
    bool isDodge = lastEnemyData.IsDodge();
    if (isDodge)
    {
      hurtInfo.isDodge = isDodge;
      if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }
      return hurtInfo;
    }

    CritResult critResult = pData.GetCritResult();

    double damage = critResult.isCrit ? critResult.critAtk : critResult.baseAtk;

    hurtInfo.isCrit = critResult.isCrit;

    damage = lastEnemyData.Def_Damage(damage);
    damage = lastEnemyData.Get_LastDamage(damage, heroLevelData.battleLastRoleData.addDamage);

    // HP is not floored here and can go below zero.
    lastEnemyData.HP -= damage;
    // Death uses HP below 0.1, which is looser than the hero's test of HP < 1.
    isDie = lastEnemyData.HP < 0.1f;
    hurtInfo.lastDamage = damage;
    hurtInfo.reflectDamage = lastEnemyData.Get_ReflectValue(damage);
    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }
  /// <summary>
  /// 技能中受到伤害
  /// </summary>
  /// <param name="heroLevelData"></param>
  /// <param name="skillDamage"></param>
  /// <returns></returns>
  public BeHurtInfo BeHurtSkillDamage(HeroBattleData heroLevelData, double skillDamage, bool isCanCrit = true, int skill_ID = 0)
  {
    // As in the hero version, the absolute value is subtracted directly, without dodge, crit or
    // defense.
    skillDamage = Math.Abs(skillDamage);

    BaseRoleData pData = heroLevelData.battleLastRoleData;

    BeHurtInfo hurtInfo = new BeHurtInfo();
    hurtInfo.attackType = skill_ID;

    hurtInfo.lastDamage = skillDamage;
    
    double damage = skillDamage;
    
    lastEnemyData.HP -= damage;
    

    isDie = lastEnemyData.HP < 0.1f;
    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }
  /// <summary>
  /// Applies the damage modifier before defense, the reverse of BeHurt's order.
  /// </summary>
  public BeHurtInfo BeHurtSkillDamage_Old(HeroBattleData heroLevelData, double skillDamage, bool isCanCrit = true, int skill_ID = 0)
  {
    skillDamage = Math.Abs(skillDamage);

    BaseRoleData pData = heroLevelData.battleLastRoleData;

    BeHurtInfo hurtInfo = new BeHurtInfo();
    hurtInfo.attackType = skill_ID;

    bool isDodge = lastEnemyData.IsDodge();

    if (isDodge)
    {
      Debug.Log("闪避");
      hurtInfo.isDodge = true;
      if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }
      return hurtInfo;
    }

    double damage = skillDamage;
    if (isCanCrit)
    {

      CritResult critResult = pData.GetCritResult(skillDamage);
      damage = critResult.isCrit ? critResult.critAtk : critResult.baseAtk;
      if (critResult.isCrit)
      {
        hurtInfo.isCrit = critResult.isCrit;
      }

    }
    damage = lastEnemyData.Get_LastDamage(damage, heroLevelData.battleLastRoleData.addDamage);
    damage = lastEnemyData.Def_Damage(damage);

    lastEnemyData.HP -= damage;

    isDie = lastEnemyData.HP < 0.1f;
    if (isDie) { Debug.Log("怪物死亡了！"); }

    hurtInfo.lastDamage = damage;

    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }
  public void AddRevive(float revive)
  {
    lastEnemyData.revive += revive;
  }
  /// <summary>
  /// Restores full HP and uses one revive count.
  /// </summary>
  internal void ReviveRole()
  {
    lastEnemyData.HP = lastEnemyData.HPMax;
    lastEnemyData.revive--;
    isDie = false;
  }

  internal Action<BeHurtInfo> actionBeHurtInfo;

  /// <summary>
  /// Set outside this class; the factories here do not assign it.
  /// </summary>
  internal bool isBoss;
}
/// <summary>
/// Adds only constructors over BaseRoleData, so enemy and role stats share one slot layout.
/// </summary>
[System.Serializable]
public class BaseEnemyData : BaseRoleData
{
  public BaseEnemyData() { }
  public BaseEnemyData(string configData) : base(configData) { }
  /// <summary>
  /// Passes the array to the base constructor and then calls SetData with the same array.
  /// </summary>
  public BaseEnemyData(double[] datas) : base(datas)
  {
    SetData(datas);
  }
}


/// <summary>
/// Boss variant whose stats grow by boss stage rather than by layer.
/// </summary>
public class LevelBossData : LevelEnemyData
{
  public Configs.Boss bossConfig { get; private set; }

  internal int bossBaseLayer;
  internal int bossTypeIndex;


  /// <summary>
  /// Example with levelLayer 10 and bossBaseLayerM 5: each slot is init + (10 / 5 - 1) *
  /// bossNumGrowth, so the first boss stage uses its base stats. Returns null if the boss table or
  /// the config is null.
  /// </summary>
  public static LevelBossData CreateNewBossData(Configs.Boss bossConfigData, int levelLayer, int bossBaseLayerM)
  {
    if (ConfigManager.Bosss == null) { return null; }



    if (bossConfigData != null)
    {

      LevelBossData eData = new LevelBossData();
      eData.bossConfig = bossConfigData;

      eData.baseEnemyData = new BaseEnemyData(bossConfigData.initAttributes);

      // This field holds the boss growth values, not the per-layer growth.
      eData.layerGrowthEnemyData = new BaseEnemyData(bossConfigData.bossNumGrowthAttributes);

      BaseEnemyData _BaseEnemyData;
      BaseRoleData lastEnemyData;
      lastEnemyData = eData.lastEnemyData = _BaseEnemyData = new BaseEnemyData();

      int d = levelLayer / bossBaseLayerM;

      double steps = BattleDataManager.Instance.mapConfig.bossLayers[0];
      double monsterAttrRate = BattleDataManager.Instance.mapConfig.monsterAttrRate;
      eData.cacheLastEnemyData = new BaseEnemyData();
      for (int i = 0; i < bossConfigData.initAttributes.Length; i++)
      {
        _BaseEnemyData[i + 1] = (bossConfigData.initAttributes[i] + ((double)levelLayer / bossBaseLayerM - 1) * bossConfigData.bossNumGrowthAttributes[i]);
        lastEnemyData[i + 1] *= monsterAttrRate;
        eData.cacheLastEnemyData[i + 1] = _BaseEnemyData[i + 1];
      }
      _BaseEnemyData[0] = _BaseEnemyData[1];
      eData.cacheLastEnemyData[0] = _BaseEnemyData[1];

      _BaseEnemyData.ClampAll();

      return eData;
    }

    return null;
  }


  /// <summary>
  /// Boss有一定先后顺序，已配置基础概率
  /// </summary>
  /// <param name="levelNum"></param>
  /// <param name="bossBaseLayer"></param>
  /// <returns></returns>
  internal static Configs.Boss GetRandomBoss(int levelNum, out int bossBaseLayer, out int bossTypeIndex)
  {
    // The list is copied so the lookup never changes mapConfig.
    List<int> bossLayers = new List<int>(BattleDataManager.Instance.mapConfig.bossLayers);

    bossBaseLayer = 0;
    bossTypeIndex = 0;

    // Going from the last entry downward means that later entries win. With bossLayers {5, 10} and
    // levelNum 20, type 2 is picked. A zero entry throws DivideByZeroException on the modulo.
    for (int i = bossLayers.Count - 1; i >= 0; i--)
    {
      int bossBaseLayerM = bossLayers[i];
      if (levelNum % bossBaseLayerM == 0)
      {
        int bossType = i + 1;
        bossTypeIndex = i;
        var bossConfigs = ConfigManager.Bosss
          .Select(item => item.Value)
          .Where(item => item.bossType == bossType)
          .ToArray();

        // If no config has the matching bossType, the loop moves on to earlier entries; if none
        // matches at all, the method returns null with both outputs at 0.
        if (bossConfigs != null && bossConfigs.Length > 0)
        {
          bossBaseLayer = bossBaseLayerM;

          if (bossConfigs.Length == 1) { return bossConfigs[0]; }

          // Random.Range with int arguments excludes the upper bound, so each config is a valid
          // index.
          int index = UnityEngine.Random.Range(0, bossConfigs.Length);
          return bossConfigs[index];

        }

      }
    }
    return null;
  }
}
