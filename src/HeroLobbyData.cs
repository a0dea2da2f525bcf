/*
 * Works out a hero's lobby stats from level, equipment and campsite bonuses. HeroLvData scales the
 * configured base stats by level, ComputeHeroEquipDataAll sums the effects of the owned equipment
 * unlocked by quality and star level, and UpdateLastData combines these into lastData, which
 * HeroBattleData reads as its starting point. Set_heroEquips must be called before UpdateLastData,
 * or the equipment bonuses stay zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using QFramework;
/// <summary>
/// 人物在大厅中的数据结构
/// </summary>
public class HeroLobbyData
{
  // 等级基础属性
  public HeroLvData heroLvData = new HeroLvData();
  // 装备、法阵直接加的属性
  public BaseRoleData equipData = new BaseRoleData();
  /// <summary>
  /// Campsite values are not written in this class; they are only read by UpdateLastData.
  /// </summary>
  public BaseRoleData campsiteData = new BaseRoleData();
  // 装备、法阵加百分比的属性
  public BaseRoleData equipRatioData = new BaseRoleData();
  /// <summary>
  /// Ratios are summed with the equipment ratios before multiplying.
  /// </summary>
  public BaseRoleData campsiteRatioData = new BaseRoleData();
  // 最终数据
  public BaseRoleData lastData = new BaseRoleData();

  /// <summary>
  /// Slot i of lastData is (level + equip + campsite) * (1 + equipRatio + campsiteRatio). Level
  /// values 100 and 20 flat with a 0.1 ratio give 132.
  /// </summary>
  public void UpdateLastData(int id, int lv)
  {
    if (heroLvData == null) { heroLvData = new HeroLvData(); }

    // 等级数据
    if (heroLvData.heroId == 0 || heroLvData.heroId != id || heroLvData.heroLv != lv)
    {
      // Level data is rebuilt only when the id is 0 or the id or level has changed, so repeated
      // calls reuse the cached values.
      heroLvData.UpdateLastData(id, lv);
    }
    // 结算已拥有的所有装备的属性
    ComputeHeroEquipDataAll();

    // 最终属性计算
    BaseRoleData heroLvData_LastData = heroLvData.lastHeroLvData;
    for (int i = 1; i < heroLvData_LastData.paramLength; i++)
    {
      lastData[i] = (heroLvData_LastData[i] + equipData[i] + campsiteData[i]) * (1 + equipRatioData[i] + campsiteRatioData[i]);
    }

    // Slot 0 is copied from slot 1 after the loop, because the loop starts at 1.
    lastData[0] = lastData[1];
    lastData.ClampAll();

  }

  // 已拥有的装备数据合集
  List<PlayerData_Equip> heroEquips;

  /// <summary>
  /// Both totals are cleared first, so with no equipment list they end up zero rather than stale.
  /// </summary>
  private void ComputeHeroEquipDataAll()
  {
    equipData.ClearData();
    equipRatioData.ClearData();

    if (heroEquips == null || heroEquips.Count <= 0) { return; }

    foreach (var item in heroEquips)
    {
      // 一个装备
      Configs.Equip eConfig = item.GetConfig();
      // The quality sets how many effect slots exist, and star level unlocks them. Quality 3 at
      // star 1 applies effect1 and effect2 but not effect3.
      if (eConfig.quality >= 1)
      {
        // 解锁了
        ComputeHeroEquipData(eConfig.effect1, true);
      }
      if (eConfig.quality >= 2)
      {
        ComputeHeroEquipData(eConfig.effect2, item.starLv >= 1);
      }
      if (eConfig.quality >= 3)
      {
        ComputeHeroEquipData(eConfig.effect3, item.starLv >= 2);
      }
      if (eConfig.quality >= 4)
      {
        ComputeHeroEquipData(eConfig.effect4, item.starLv >= 3);
      }
    }

  }
  /// <summary>
  /// 单个装备的属性
  /// </summary>
  /// <param name="infos"></param>
  /// <param name="isUnlock"></param>
  private void ComputeHeroEquipData(float[] infos, bool isUnlock)
  {
    // A null or empty effect, or a locked one, adds nothing.
    if (infos == null || infos.Length == 0) { return; }
    if (!isUnlock) { return; }

    // An effect array is read as [stat slot, mode, amount]; a mode of 0 means a ratio, and any
    // other mode means a flat amount.
    int pType = (int)infos[0];
    if (infos[1] == 0)
    {
      equipRatioData[pType] += infos[2];
    }
    else
    {
      equipData[pType] += infos[2];
    }
  }

  /// <summary>
  /// The list reference is stored, not copied, so later changes to it count at the next
  /// UpdateLastData.
  /// </summary>
  internal void Set_heroEquips(List<PlayerData_Equip> heroEquips)
  {
    this.heroEquips = heroEquips;
  }
}
/// <summary>
/// 人物等级数据
/// </summary>
public class HeroLvData
{
  /// <summary>
  /// These values are the cache keys HeroLobbyData compares to decide whether to rebuild.
  /// </summary>
  public int heroId { get; private set; }
  public int heroLv { get; private set; }
  public Configs.Hero heroConfigData { get; private set; }

  public BaseRoleData baseHeroData { get; private set; }
  public BaseRoleData growthRoleData { get; private set; }
  /// <summary>
  /// 等级最终数据
  /// </summary>
  public BaseRoleData lastHeroLvData { get; private set; }

  public void UpdateLastData(int heroId, int heroLv)
  {
    this.heroId = heroId;
    this.heroLv = heroLv;

    Configs.Hero heroConfig = ConfigManager.Heros[heroId];
    heroConfigData = heroConfig;

    baseHeroData = new BaseRoleData(heroConfig.initAttributes);
    growthRoleData = new BaseRoleData(heroConfig.growthAttributes);
    BaseRoleData lastHeroLvData = new BaseRoleData();
    this.lastHeroLvData = lastHeroLvData;

    // Slot i is base + (level - 1) * growth, so level 1 gives only the base; a base of 100 with a
    // growth of 10 at level 5 gives 140.
    int lvShuZi = heroLv - 1;
    for (int i = 1; i < baseHeroData.paramLength; i++)
    {
      lastHeroLvData[i] = baseHeroData[i] + lvShuZi * growthRoleData[i];
    }

    // Slot 0 mirrors slot 1, which matches how HeroLobbyData fills its own slot 0.
    lastHeroLvData[0] = lastHeroLvData[1];
  }
}
