/*
 * Keeps the hero's battle skills in a single instance that CreateNewData replaces. Each skill is
 * stored twice: once under its trigger condition id, taken from condition[0] of its Skill config,
 * and once in a flat lookup by skill id. Both entries point to the same BattleSkillData.
 * AddLevelsSkill registers or levels a skill, then refreshes its level config and effect values
 * through UpdateData. Callers look skills up by condition, for example 4 for revive effects, or by
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using Configs;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleSkillDatas
{
    /// <summary>
    /// Null until CreateNewData runs; each call replaces all stored skills with an empty set.
    /// </summary>
    private static BattleSkillDatas instHeroSkill;
    public static BattleSkillDatas InstHeroSkill { get => instHeroSkill; private set => instHeroSkill = value; }

    public static BattleSkillDatas CreateNewData()
    {
        instHeroSkill = new BattleSkillDatas();
        return instHeroSkill;
    }

    /// <summary>
    /// 类型）Key 触发条件id；Key2技能id
    /// </summary>
    public Dictionary<int, Dictionary<int, BattleSkillData>> dicLevelSkills { get; private set; } = new Dictionary<int, Dictionary<int, BattleSkillData>>();

    /// <summary>
    /// 技能id，技能数据
    /// </summary>
    public Dictionary<int, BattleSkillData> dicSkillIdAndSkillDatas { get; private set; } = new Dictionary<int, BattleSkillData>();

    /// <summary>
    /// 获取复活条件的技能
    /// </summary>
    /// <returns></returns>
    public List<BattleSkillData> GetReviveEffectSkills()
    {
        return GetSkillsByConditionId(4);
    }
    /// <summary>
    /// 获取某个触发条件的技能
    /// </summary>
    /// <param name="conditionId"></param>
    /// <returns></returns>
    public List<BattleSkillData> GetSkillsByConditionId(int conditionId)
    {
        // Returns a new list copy, but null (not an empty list) for a condition that is unknown or
        // has no skills, so callers must check for null.
        Dictionary<int, BattleSkillData> dicBattleSkillDatas;
        dicLevelSkills.TryGetValue(conditionId, out dicBattleSkillDatas);
        if (dicBattleSkillDatas != null && dicBattleSkillDatas.Count > 0)
        {
            return dicBattleSkillDatas.Values.ToList();
        }
        return null;
    }

    /// <summary>
    /// 根据技能ID获取技能模型
    /// </summary>
    /// <param name="skillId"></param>
    /// <returns></returns>
    public BattleSkillData GetSkillsBySkillId(int skillId)
    {
        // Returns null for an id that has not been registered.
        if (dicSkillIdAndSkillDatas.ContainsKey(skillId))
        {
            return dicSkillIdAndSkillDatas[skillId];
        }
        return null;
    }

    /// <summary>
    /// 增加一个触发条件的技能
    /// 用于战斗开始加入已获得的技能
    /// </summary>
    /// <param name="skillID">技能ID</param>
    /// <param name="skillLv">技能等级</param>
    /// <param name="isAddLv">是否将lv+1，增加表现中获得主角技能和增加有关等级的技能时</param>
    /// <returns></returns>
    public Skill AddLevelsSkill(int skillID, int skillLv = 0, bool isAddLv = false)
    {
        // Returns null and stores nothing for an id missing from the skill config.
        Skill skill = null;
        ConfigManager.Skills.TryGetValue(skillID, out skill);
        if (skill == null)
        {
            return null;
        }
        int conditionId = (int)skill.condition[0];

        if (!dicLevelSkills.ContainsKey(conditionId))
        {
            dicLevelSkills.Add(conditionId, new Dictionary<int, BattleSkillData>());
        }

        Dictionary<int, BattleSkillData> conditionSkills = dicLevelSkills[conditionId];
        // A repeated id reuses the existing entry, so its level carries over between calls.
        if (!conditionSkills.ContainsKey(skillID))
        {
            conditionSkills.Add(skillID, new BattleSkillData() { skill_ID = skillID, skill_Lv = skillLv });

            dicSkillIdAndSkillDatas.Add(skillID, conditionSkills[skillID]);
        }

        BattleSkillData battleSkillData = conditionSkills[skillID];
        if (isAddLv)
        {
            // Raises the level by one, then clamps it to 1..skillMaxLv: a new skill at 0 becomes
            // 1, and one already at max stays at max.
            battleSkillData.skill_Lv++;
            battleSkillData.skill_Lv = Mathf.Clamp(battleSkillData.skill_Lv, 1, BattleDataManager.Instance.skillMaxLv);
        }
        //更新技能等级数据
        battleSkillData.configSkillLv = null;
        // A level missing from the level config leaves configSkillLv null, which makes UpdateData
        // set the effect value to 0.
        ConfigManager.SkillLvs.TryGetValue(battleSkillData.skill_Lv, out battleSkillData.configSkillLv);
        battleSkillData.configSkill = skill;
        battleSkillData.UpdateData();

        return skill;
    }

    internal void ClearAllData()
    {
        // Both tables are cleared together so the condition table and the id lookup stay in step.
        dicLevelSkills.Clear();
        dicSkillIdAndSkillDatas.Clear();
    }
}
public class BattleSkillData
{
    public int skill_ID;
    public int skill_Lv;

    /// <summary>
    /// 技能等级配置
    /// </summary>
    public SkillLv configSkillLv;
    internal Skill configSkill;
    /// <summary>
    /// 技能可用次数，每个周期刷新
    /// </summary>
    internal int canUseCount;

    /// <summary>
    /// 技能所属角色属性改变类型ID，-1是类型无效果
    /// </summary>
    internal int changeParamType { get; private set; }
    /// <summary>
    /// 值是否为百分比值
    /// </summary>
    internal bool isEffectRate { get; private set; }

    /// <summary>
    /// 技能的最后一级的效果值，技能配置表的技能等级中的技能效果Rate需要乘以该值
    /// </summary>
    internal float skillEffectLastValue { get; private set; }

    /// <summary>
    /// Reads effect[0] as the attribute type and treats effect[1] equal to 0 as a percentage. The
    /// final value is effect[2] times the level rate, for example 10 × 1.2 = 12, or 0 when there is
    /// no level config.
    /// </summary>
    public void UpdateData()
    {
        //更新技能类型数据
        changeParamType = -1;
        skillEffectLastValue = 0;
        if (configSkill != null)
        {
            changeParamType = (int)configSkill.effect[0];
            isEffectRate = configSkill.effect[1] == 0;
        }

        if (configSkill != null && configSkillLv != null)
        {
            skillEffectLastValue = configSkill.effect[2] * configSkillLv.skillEffectRate;
        }
    }
}

/// <summary>
/// 废弃不用，和技能模板配置相似
/// 技能以后要重构，
/// 用BattleSkillData技能等级数据
/// 技能模型以后没用可以去掉
/// </summary>
public class BattleSkillStyle : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
