/*
 * Builds a hero's in-battle stats and applies incoming damage to them. Stats are layered:
 * UpdateLevelRoleData combines the lobby stats with level pickups, then UpdateBattleRoleData adds
 * battle and skill bonuses on top and calls CalculateBuffData to fold in active buffs and debuffs,
 * so the level step must run first whenever the lobby data changes. The damage methods read the
 * attacker's final enemy stats and this hero's battleLastRoleData, update HP and isDie, and report
 * each hit through actionBeHurtInfo. Update advances the attack cooldown and status timers each
 * frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HeroBattleData
{
  /// <summary>
  /// Source of the pre-battle stats. UpdateLevelRoleData reads its lastData, so this must not be
  /// null when that method runs.
  /// </summary>
  public HeroLobbyData heroLobbyData;

  // 临时（关卡内）
  public BaseRoleData levelGetRoleData = new BaseRoleData();
  /// <summary>
  /// Ratio fields hold fractions added to 1, so 0.1 here raises the matching stat by 10%.
  /// </summary>
  public BaseRoleData levelGetRoleDataRatio = new BaseRoleData();
  /// <summary>
  /// Result of UpdateLevelRoleData and the base that UpdateBattleRoleData builds on.
  /// </summary>
  public BaseRoleData levelRoleData = new BaseRoleData();

  // 战斗中（祭坛 技能等等）
  public BaseRoleData battleGetRoleData = new BaseRoleData();
  /// <summary>
  /// Ratios for battle and skill gains are summed before multiplying, not applied one after the
  /// other.
  /// </summary>
  public BaseRoleData battleGetRoleDataRatio = new BaseRoleData();

  // 使用技能时的面板加成
  public BaseRoleData levelSkillGetRoleData = new BaseRoleData();
  /// <summary>
  /// Skill bonuses are added in the same sum as the battle gains, so a skill and a battle bonus of
  /// 0.2 each give a factor of 1.4.
  /// </summary>
  public BaseRoleData levelSkillGetRoleDataRatio = new BaseRoleData();

  // 最终面板
  public BaseRoleData battleLastRoleData = new BaseRoleData();

  /// <summary>
  /// 玩家战斗中一些状态
  /// </summary>
  public readonly RoleStatusDatas roleStatusDatas = new RoleStatusDatas();
  /// <summary>
  /// Buff效果
  /// </summary>
  public BuffDatas buffDatas = new BuffDatas();
  /// <summary>
  /// buff合集
  /// </summary>
  private BaseRoleData buffDatasSumValue = new BaseRoleData();
  /// <summary>
  /// Scratch totals that CalculateBuffData clears and rebuilds on every call.
  /// </summary>
  private BaseRoleData buffDatasRateSumValue = new BaseRoleData();


  /// <summary>
  /// 敌方技能效果——战斗阶段
  /// </summary>
  internal readonly DebuffDatas debuffDatas = new DebuffDatas();
  /// <summary>
  /// debuff合集
  /// </summary>
  [SerializeField] private BaseEnemyData debuffDataSumValue = new BaseEnemyData();
  /// <summary>
  /// These enemy-typed totals use the same slot indexer as the role data they are added to.
  /// </summary>
  [SerializeField] private BaseEnemyData debuffDataRateSumValue = new BaseEnemyData();

  // 临时测试参数
  private BaseRoleData testSetDataValues = new BaseRoleData();


  /// <summary>
  /// The constructor gives battleLastRoleData its own AttackTime, so Update can advance the
  /// cooldown without a null check.
  /// </summary>
  public HeroBattleData(HeroLobbyData heroLobbyData)
  {
    this.heroLobbyData = heroLobbyData;
    battleLastRoleData.attackTime = new AttackTime();
  }

  /// <summary>
  /// 更新关卡内玩家数据
  /// </summary>
  public void UpdateLevelRoleData()
  {
    // 获取战斗前数据（大厅属性！！）
    BaseRoleData lastData = heroLobbyData.lastData;

    // 关卡内最终参数计算
    levelRoleData.HPMax = (lastData.HPMax + levelGetRoleData.HPMax) * (1f + levelGetRoleDataRatio.HPMax);
    // HPMax above is (lobby + level flat) * (1 + level ratio); for example 1000 + 200 with a ratio
    // of 0.1 gives 1320. HP is then refilled to that full value.
    levelRoleData.HP = levelRoleData.HPMax;
    levelRoleData.atk = (lastData.atk + levelGetRoleData.atk) * (1f + levelGetRoleDataRatio.atk);
    levelRoleData.atkSpeed = (lastData.atkSpeed + levelGetRoleData.atkSpeed) * (1f + levelGetRoleDataRatio.atkSpeed);
    levelRoleData.def = (lastData.def + levelGetRoleData.def) * (1f + levelGetRoleDataRatio.def);
    levelRoleData.crit = (lastData.crit + levelGetRoleData.crit) * (1f + levelGetRoleDataRatio.crit);
    levelRoleData.dodge = (lastData.dodge + levelGetRoleData.dodge) * (1f + levelGetRoleDataRatio.dodge);
    levelRoleData.reduceDamage = (lastData.reduceDamage + levelGetRoleData.reduceDamage) * (1f + levelGetRoleDataRatio.reduceDamage);
    levelRoleData.addDamage = (lastData.addDamage + levelGetRoleData.addDamage) * (1f + levelGetRoleDataRatio.addDamage);
    levelRoleData.suckBlood = (lastData.suckBlood + levelGetRoleData.suckBlood) * (1f + levelGetRoleDataRatio.suckBlood);
    levelRoleData.reflect = (lastData.reflect + levelGetRoleData.reflect) * (1f + levelGetRoleDataRatio.reflect);
    levelRoleData.hitStun = (lastData.hitStun + levelGetRoleData.hitStun) * (1f + levelGetRoleDataRatio.hitStun);
    levelRoleData.hitStunTime = (lastData.hitStunTime + levelGetRoleData.hitStunTime) * (1f + levelGetRoleDataRatio.hitStunTime);
    levelRoleData.revive = (lastData.revive + levelGetRoleData.revive) * (1f + levelGetRoleDataRatio.revive);

  }
  /// <summary>
  /// Must be called every frame with the elapsed time, or attack cooldowns and status durations
  /// stop counting down.
  /// </summary>
  internal void Update(float deltaTime)
  {
    battleLastRoleData.attackTime.UpdateAtkCD(deltaTime);
    roleStatusDatas.UpdateTime(deltaTime);
    
  }

  /// <summary>
  /// 更新人物最终属性——战斗中使用
  /// </summary>
  public void UpdateBattleRoleData(bool jumpHp = false)
  {
    // 战斗中可以计算的属性
    // 战斗中技能属性

    // 获取战斗内数据
    BaseRoleData levelLastData = levelRoleData;
    // 战斗时
    BaseRoleData infoGetRoleData = battleGetRoleData;
    // The final value of each stat is (level + battle flat + skill flat) * (1 + battle ratio +
    // skill ratio).
    BaseRoleData infoGetRoleDataRatio = battleGetRoleDataRatio;

    // 战斗参数计算
    battleLastRoleData.HPMax = (levelLastData.HPMax + infoGetRoleData.HPMax + levelSkillGetRoleData.HPMax) * (1d + infoGetRoleDataRatio.HPMax + levelSkillGetRoleDataRatio.HPMax);
    // With jumpHp set, current HP is kept, so a recalculation in the middle of a fight does not
    // heal the hero.
    if (!jumpHp)
    {
      battleLastRoleData.HP = battleLastRoleData.HPMax;
    }

    battleLastRoleData.atk = (levelLastData.atk + infoGetRoleData.atk + levelSkillGetRoleData.atk) * (1d + infoGetRoleDataRatio.atk + levelSkillGetRoleDataRatio.atk);

    battleLastRoleData.atkSpeed = (levelLastData.atkSpeed + infoGetRoleData.atkSpeed + levelSkillGetRoleData.atkSpeed) * (1d + infoGetRoleDataRatio.atkSpeed + levelSkillGetRoleDataRatio.atkSpeed);

    battleLastRoleData.def = (levelLastData.def + infoGetRoleData.def + levelSkillGetRoleData.def) * (1d + infoGetRoleDataRatio.def + levelSkillGetRoleDataRatio.def);

    battleLastRoleData.crit = (levelLastData.crit + infoGetRoleData.crit + levelSkillGetRoleData.crit) * (1d + infoGetRoleDataRatio.crit + levelSkillGetRoleDataRatio.crit);

    battleLastRoleData.dodge = (levelLastData.dodge + infoGetRoleData.dodge + levelSkillGetRoleData.dodge) * (1d + infoGetRoleDataRatio.dodge + levelSkillGetRoleDataRatio.dodge);

    battleLastRoleData.reduceDamage = (levelLastData.reduceDamage + infoGetRoleData.reduceDamage + levelSkillGetRoleData.reduceDamage) * (1d + infoGetRoleDataRatio.reduceDamage + levelSkillGetRoleDataRatio.reduceDamage);

    battleLastRoleData.addDamage = (levelLastData.addDamage + infoGetRoleData.addDamage + levelSkillGetRoleData.addDamage) * (1d + infoGetRoleDataRatio.addDamage + levelSkillGetRoleDataRatio.addDamage);

    battleLastRoleData.suckBlood = (levelLastData.suckBlood + infoGetRoleData.suckBlood + levelSkillGetRoleData.suckBlood) * (1d + infoGetRoleDataRatio.suckBlood + levelSkillGetRoleDataRatio.suckBlood);

    battleLastRoleData.reflect = (levelLastData.reflect + infoGetRoleData.reflect + levelSkillGetRoleData.reflect) * (1d + infoGetRoleDataRatio.reflect + levelSkillGetRoleDataRatio.reflect);

    battleLastRoleData.hitStun = (levelLastData.hitStun + infoGetRoleData.hitStun + levelSkillGetRoleData.hitStun) * (1d + infoGetRoleDataRatio.hitStun + levelSkillGetRoleDataRatio.hitStun);
    battleLastRoleData.hitStunTime = (levelLastData.hitStunTime + infoGetRoleData.hitStunTime + levelSkillGetRoleData.hitStunTime) * (1d + infoGetRoleDataRatio.hitStunTime + levelSkillGetRoleDataRatio.hitStunTime);

    // With jumpHp set, revive is kept as well, so revives already spent are not given back.
    if (!jumpHp)
    {
      battleLastRoleData.revive = (levelLastData.revive + infoGetRoleData.revive + levelSkillGetRoleData.revive) * (1d + infoGetRoleDataRatio.revive + levelSkillGetRoleDataRatio.revive);
    }

    // 计算技能影响的属性
    CalculateBuffData();

    // 所有参数Clamp
    battleLastRoleData.ClampAll();

    // 攻击速率算间隔时间
    battleLastRoleData.attackTime.atkIntervalTime = battleLastRoleData.Attack_Interval();

  }

  /// <summary>
  /// Adds to, rather than replaces, a debug offset for one stat slot; CalculateBuffData only
  /// applies these offsets in Debug mode.
  /// </summary>
  internal void SetTestParam(int type, double value)
  {
    testSetDataValues[type] += value;
  }

  /// <summary>
  /// 统计buff和debuff
  /// </summary>
  private void CalculateBuffData()
  {

    // Totals are rebuilt from the current lists on every call, so a removed buff stops counting at
    // the next recalculation.
    buffDatasSumValue.ClearData();
    buffDatasRateSumValue.ClearData();
    foreach (var item in buffDatas.buffs)
    {
      // A valueOrRate of exactly 1 marks a flat amount; any other value is treated as a ratio.
      if (item.valueOrRate == 1)
      {
        buffDatasSumValue[item.type] += item.buffValue;
      }
      else
      {
        buffDatasRateSumValue[item.type] += item.buffValue;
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

    // Only slots 2 to 12 take buffs and debuffs, so slots 0 and 1 keep their battle values.
    for (int i = 2; i < 13; i++)
    {
      // Buffs are applied before debuffs, and each rate multiplies the value as it stands. For a
      // stat of 100, a flat buff of 10 and a rate buff of 0.2 give 130; a flat debuff of -5 and a
      // rate debuff of -0.1 then give 112.
      battleLastRoleData[i] += buffDatasSumValue[i] + battleLastRoleData[i] * buffDatasRateSumValue[i];
      battleLastRoleData[i] += debuffDataSumValue[i] + battleLastRoleData[i] * debuffDataRateSumValue[i];
    }

    // The test offsets cover slots 0 to 13 and are added before ClampAll runs in
    // UpdateBattleRoleData, so the clamp still bounds them.
    if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Debug)
    {
      for (int i = 0; i < 14; i++)
      {
        battleLastRoleData[i] += testSetDataValues[i];
      }
    }
  }

  /// <summary>
  /// 角色复原一次
  /// </summary>
  public void ReviveRole()
  {
    // Only the final battle stats are restored, so a later UpdateBattleRoleData call without
    // jumpHp would refill HP and reset revive again.
    battleLastRoleData.HP = battleLastRoleData.HPMax;
    battleLastRoleData.revive--;
    isDie = false;
  }
  /// <summary>
  /// 添加复生次数
  /// </summary>
  /// <param name="revive"></param>
  public void AddRevive(float revive)
  {
    // Changes only the final stats, so a full UpdateBattleRoleData call recomputes revive and
    // drops this addition.
    battleLastRoleData.revive += revive;
  }

  /// <summary>
  /// Set by the damage methods and cleared only by ReviveRole.
  /// </summary>
  public bool isDie { get; private set; }
  /// <summary>
  /// Called once per hit, dodges included, after HP and isDie have been updated.
  /// </summary>
  public Action<BeHurtInfo> actionBeHurtInfo;

  /// <summary>
  /// 英雄受到伤害
  /// </summary>
  /// <param name="enemyData"></param>
  /// <returns></returns>
  public BeHurtInfo BeHurt(LevelEnemyData enemyData)
  {
    // 获取怪物属性
    BaseRoleData eData = enemyData.lastEnemyData;

    // The dodge roll comes first; on a dodge, the event gets a result with only isDodge set, and
    // HP is left unchanged.
    bool isDodge = battleLastRoleData.IsDodge();
    BeHurtInfo hurtInfo = new BeHurtInfo();
    if (isDodge)
    {
      hurtInfo.isDodge = true;
      if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }
      return hurtInfo;
    }

    // Crit is rolled on the enemy's own stats, using its base attack.
    CritResult critResult = eData.GetCritResult();

    double damage = critResult.isCrit ? critResult.critAtk : critResult.baseAtk;

    hurtInfo.isCrit = critResult.isCrit;

    // Defense reduces the damage first, then the enemy's addDamage is applied to the reduced
    // value.
    damage = battleLastRoleData.Def_Damage(damage);
    damage = battleLastRoleData.Get_LastDamage(damage, enemyData.lastEnemyData.addDamage);

    // Invincibility and NoHurt zero the damage after the crit roll, so the event can still report
    // a crit with no damage.
    if (roleStatusDatas.HasStatus(RoleStatusType.Invincibility) || roleStatusDatas.HasStatus(RoleStatusType.NoHurt))
    {
      damage = 0;
    }
    
    
    battleLastRoleData.HP -= damage;
    // HP is floored at 0 for this path.
    if (battleLastRoleData.HP < 0)
    {
      battleLastRoleData.HP = 0;
    }

    // Death uses HP below 1, so a fractional HP such as 0.5 already counts as dead.
    isDie = battleLastRoleData.HP < 1;
    if (isDie) { Debug.Log("主角死亡了！"); }



    hurtInfo.lastDamage = damage;
    // Reflection is worked out from the damage after all reductions, which is 0 while invincible.
    hurtInfo.reflectDamage = battleLastRoleData.Get_ReflectValue(damage);
    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }

  /// <summary>
  /// 技能中受到伤害
  /// </summary>
  /// <param name="enemyData"></param>
  /// <param name="skillDamage"></param>
  /// <returns></returns>
  public BeHurtInfo BeHurtSkillDamage(LevelEnemyData enemyData, double skillDamage, bool isCanCrit, int skill_ID)
  {
    // A negative skill value is treated as damage of the same size.
    skillDamage = Math.Abs(skillDamage);
    
    BaseRoleData eData = enemyData.lastEnemyData;
    
    BeHurtInfo hurtInfo = new BeHurtInfo();
    hurtInfo.attackType = skill_ID;

    hurtInfo.lastDamage = skillDamage;
    
    double damage = skillDamage;
    // The skill amount is subtracted as it is, with no dodge, crit, defense or status check, and
    // HP is not floored here, so it can go negative.
    battleLastRoleData.HP -= damage;
    
    // This path uses HP <= 0 as its death test, not the HP < 1 used in BeHurt.
    isDie = battleLastRoleData.HP <= 0;

    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }
  

  /// <summary>
  /// Unlike BeHurt, this version applies the damage modifier before defense and does not pass the
  /// enemy's addDamage.
  /// </summary>
  public BeHurtInfo BeHurtSkillDamage_Old(LevelEnemyData enemyData, double skillDamage, bool isCanCrit, int skill_ID)
  {
    if (skillDamage < 0) { skillDamage *= -1; }

    BaseRoleData eData = enemyData.lastEnemyData;

    bool isDodge = battleLastRoleData.IsDodge();
    BeHurtInfo hurtInfo = new BeHurtInfo();
    hurtInfo.attackType = skill_ID;
    if (isDodge)
    {
      hurtInfo.isDodge = true;
      if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }
      return hurtInfo;
    }

    double damage = skillDamage;
    if (isCanCrit)
    {
      CritResult critResult = eData.GetCritResult(skillDamage);
      damage = critResult.isCrit ? critResult.critAtk : critResult.baseAtk;
      hurtInfo.isCrit = critResult.isCrit;
    }
    // Get_LastDamage is called here without an attacker addDamage argument.
    damage = battleLastRoleData.Get_LastDamage(damage);
    damage = battleLastRoleData.Def_Damage(damage);

    battleLastRoleData.HP -= damage;
    if (battleLastRoleData.HP < 0)
    {
      battleLastRoleData.HP = 0;
    }
    isDie = battleLastRoleData.HP < 1;
    if (isDie) { Debug.Log("主角死亡了！"); }

    hurtInfo.lastDamage = damage;
    if (actionBeHurtInfo != null) { actionBeHurtInfo(hurtInfo); }

    return hurtInfo;
  }
}


/// <summary>
/// Debuffs an enemy applies to the hero, summed in CalculateBuffData.
/// </summary>
public class DebuffDatas
{
  public readonly List<DebuffData> debuffs = new List<DebuffData>();
}
/// <summary>
/// The valueOrRate and type fields work as in BuffData.
/// </summary>
public class DebuffData
{
  public int skillID;
  public int type;
  public float valueOrRate;
  public double debuffValue;
}


/// <summary>
/// A list of active buffs; the owner reads it on every stat recalculation.
/// </summary>
[System.Serializable]
public class BuffDatas
{
  public List<BuffData> buffs = new List<BuffData>();
}
/// <summary>
/// type is the stat slot index; buffValue is a flat amount when valueOrRate is 1 and a ratio
/// otherwise.
/// </summary>
[System.Serializable]
public class BuffData
{
  public int skillID;
  public int type;
  public float valueOrRate;
  public double buffValue;
}
