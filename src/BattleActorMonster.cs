/*
 * Drives one enemy in battle: it binds a LevelEnemyData record (plain monster or boss) to this UI
 * actor, builds its portrait, attacks the current hero target when its attack timer is ready, and
 * takes damage from that hero. SetData must run first; it picks the name and resets the static
 * bossSkillDatas, and for bosses LoadBossSkills rolls which skill ids get which levels. SetTarget
 * must run before any attack or skill, because nearly every path dereferences currentTarget.
 * Skills are then fired by condition id: 1 and 101 from UseBeginSkills, 102/103 whenever HP
 * changes, 104 on hits, 105/106 on dodge or crit, and 4 on revive. Effects write into enemyData's
 * role, buff and debuff data, then call UpdateDatas and UpdateShowAll to refresh the view.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗怪物
/// </summary>
public class BattleActorMonster : BattleActor
{
    /// <summary>
    /// Indexed directly by monsterConfig.type in SetData, so a type must fall within 0 to 3 or the
    /// lookup throws.
    /// </summary>
    private string[] monsterNames = new string[]
    {
        "",
        "蜘蛛",
        "野猪",
        "狼"
    };

    /// <summary>
    /// Set only by SetTarget; the attack, debuff and skill paths dereference it without a null
    /// check.
    /// </summary>
    BattleActorHero currentTarget;

    /// <summary>
    /// 敌对属性数据
    /// </summary>
    public LevelEnemyData enemyData { get; private set; }

    /// <summary>
    /// Static, so every monster instance shares one name and the most recent SetData call wins.
    /// </summary>
    static string m_monsterName;
    /// <summary>
    /// 怪物名
    /// </summary>
    static public string monsterName { get { return m_monsterName; } internal set { m_monsterName = value; } }
    #region Boss相关
    /// <summary>
    /// Boss数据
    /// </summary>
    LevelBossData bossData;

    /// <summary>
    /// boss技能
    /// </summary>
    public static BattleSkillDatas bossSkillDatas { get; private set; } = new BattleSkillDatas();
    /// <summary>
    /// 测试用的boss技能id
    /// </summary>
    [SerializeField]
    List<int> testSetBossSkills = new List<int>();
    /// <summary>
    /// When true, LoadBossSkills replaces the rolled skill ids with testSetBossSkills before levels
    /// are assigned.
    /// </summary>
    [SerializeField]
    bool isUseTestSkill;

    /// <summary>
    /// 技能等级
    /// </summary>
    public class BossSkillLv
    {
        /// <summary>
        /// Working level of one boss skill while spare levels are handed out at random in
        /// LoadBossSkills.
        /// </summary>
        public byte skillLv;

        /// <summary>
        /// Position in the skillLvs array, so the final level can be written back after this entry
        /// leaves the working list.
        /// </summary>
        internal int index;
    }
    #endregion

    /// <summary>
    /// With no data bound, HP and max HP both report 1, so ratio checks such as hp / hpMax evaluate
    /// to 1 rather than dividing by zero.
    /// </summary>
    internal override double getHp { get { if (enemyData != null) { return enemyData.lastEnemyData.HP; } return 1; } }
    internal override double getHpMax { get { if (enemyData != null) { return enemyData.lastEnemyData.HPMax; } return 1; } }

    /// <summary>
    /// Built lazily in CreateActorPortrait from the hitEffs/MonsterAttack template; UpdateLogic
    /// takes hit effects from it and recycles them.
    /// </summary>
    protected GObjPool<RectTransform> hitEffPool;
    private Transform hitEffect;

    /// <summary>
    /// The mini parameter panel is shown and hidden together with this actor.
    /// </summary>
    private void OnEnable()
    {
        if (miniParam != null) miniParam.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        if (miniParam != null) miniParam.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="eData">敌对属性数据</param>
    internal void SetData(LevelEnemyData eData)
    {
        // The same record is stored twice: once as the general enemy data and, when it is a boss,
        // once as bossData; bossData stays null for ordinary monsters.
        enemyData = eData;
        bossData = eData as LevelBossData;

        #region 怪物名
        // Bosses take their name from the boss config and roll their skills; ordinary monsters
        // clear the shared boss skills so a previous boss's skills are not used again.
        if (bossData != null)
        {
            LoadBossSkills();

            m_monsterName = bossData.bossConfig.desc;
        }
        else
        {
            bossSkillDatas.ClearAllData();
            m_monsterName = monsterNames[eData.monsterConfig.type];
        }
        #endregion

        // Boss types 2 and above place the HP bar 180 units up; every other case uses 146.
        if (hpBg != null) hpBg.rectTransform.anchoredPosition = Vector2.up * (bossData != null && bossData.bossConfig.bossType >= 2 ? 180 : 146);

        // The portrait must be created before the first display update, because it sets
        // imgPortrait and the effect pools.
        CreateActorPortrait();

        // This first display pass uses the current combat stats and happens before the callbacks
        // below are wired.
        UpdateShowAll(eData.lastEnemyData);

        //信息显示
        eData.actionBeHurtInfo = On_actionBeHurtInfo;
        // Both the hurt-info and add-status callbacks are assigned with =, so any earlier listener
        // on this data is replaced.
        eData.enemyStatusDatas.onAddStatus = OnAddStatus;
    }

    /// <summary>
    /// 加载boss技能
    /// </summary>
    void LoadBossSkills()
    {
        // Rolls the boss's skill ids and levels, then registers each id with a level above zero
        // into the shared bossSkillDatas. Inborn skills are always candidates; acquired skills are
        // sampled.
        bossSkillDatas.ClearAllData();

        // The inborn skills are copied, so the additions below leave the config array untouched.
        List<int> skillIds = new List<int>(bossData.bossConfig.inbornSkills);

        // When there are more acquired skills than slots, acquiredSkillNum distinct entries are
        // drawn at random; for example, 5 acquired and 2 slots adds 2 random ones. Otherwise every
        // acquired skill is added.
        if (bossData.bossConfig.acquiredSkills.Length > bossData.bossConfig.acquiredSkillNum)
        {
            List<int> acquiredSkills = bossData.bossConfig.acquiredSkills.ToList();
            for (int i = 0; i < bossData.bossConfig.acquiredSkillNum && acquiredSkills.Count > 0; i++)
            {
                int index = UnityEngine.Random.Range(0, acquiredSkills.Count);
                int skillId = acquiredSkills[index];
                skillIds.Add(skillId);
                acquiredSkills.Remove(skillId);
            }
        }
        else if (bossData.bossConfig.acquiredSkills != null)
        {
            if (bossData.bossConfig.acquiredSkills.Length > 0)
                skillIds.AddRange(bossData.bossConfig.acquiredSkills);
        }

        // Total slot count. For example, 3 inborn plus acquiredSkillNum 2 gives 5, and this number
        // picks which of the branches below runs.
        int skillCount = (bossData.bossConfig.acquiredSkillNum + bossData.bossConfig.inbornSkills.Length);

        //测试用的技能
        if (isUseTestSkill)
        {
            Debug.Log("<color=yellow>指定测试用的Boss技能id</color>");
            skillIds.Clear();
            skillIds.AddRange(testSetBossSkills);
        }

        // In Debug mode, a non-empty static test list overrides the ids, truncated to skillCount.
        if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Debug && TestSetBossSkills.testSkillIds.Count > 0)
        {
            Debug.Log("<color=yellow>指定测试用的Boss技能id</color>");
            skillIds.Clear();
            skillIds.AddRange(TestSetBossSkills.testSkillIds.Take(skillCount));
        }

        //boss技能总等级
        int totalSkillLv = bossData.bossConfig.initSkillTotalLv + (BattleDataManager.Instance.currentMapLayer.mapLevelLayer / bossData.bossBaseLayer - 1) * bossData.bossConfig.skillTotalLvGrowth;

        // Budget example using integer division: initSkillTotalLv 3, mapLevelLayer 20,
        // bossBaseLayer 10, growth 2 gives 3 + (20/10 - 1) * 2 = 5 levels. The copy below is
        // decremented as levels are spent, while the original keeps the full budget.
        int totalSkillLvTemp = totalSkillLv;

        Debug.Log(string.Format("boss技能总等级={0},\n先天技能数={1}\n后天技能数量={2}", totalSkillLv, bossData.bossConfig.inbornSkills.Length, bossData.bossConfig.acquiredSkills.Length));

        byte[] skillLvs = null;
        // Budget no larger than the inborn count: exactly totalSkillLv skills, each at level 1.
        // For example, 3 inborn and a budget of 2 gives two random inborn skills at Lv1. A budget
        // of 0 yields empty arrays and no skills.
        if (totalSkillLv <= bossData.bossConfig.inbornSkills.Length)
        {
            skillLvs = new byte[totalSkillLv];

            // Outside the Debug test override, the ids chosen above, including any serialized test
            // ids, are replaced by a random draw from the inborn skills alone.
            if (ScriptableSingleton<GameSettings>.Instance.Mode != RuntimeMode.Debug || TestSetBossSkills.testSkillIds.Count <= 0)
            {
                skillIds.Clear();
                List<int> inbornSkills = new List<int>(bossData.bossConfig.inbornSkills);
                while (skillIds.Count < totalSkillLv && inbornSkills.Count > 0)
                {
                    int cid = UnityEngine.Random.Range(0, inbornSkills.Count);
                    int sId = inbornSkills[cid];
                    inbornSkills.Remove(sId);
                    skillIds.Add(sId);
                }
            }

            // Spends one level per slot; this same pattern is used in every branch to give each
            // slot level 1.
            for (int i = 0; i < skillLvs.Length && totalSkillLvTemp > 0; totalSkillLvTemp--, i++)
            {
                skillLvs[i] = (byte)(skillLvs[i] + 1);
            }

        }
        else if (totalSkillLv > bossData.bossConfig.inbornSkills.Length && totalSkillLv < skillCount)
        {
            // Budget between the inborn count and skillCount: all inborn skills plus enough random
            // acquired skills to reach totalSkillLv, each at Lv1. For example, 2 inborn,
            // skillCount 5 and a budget of 4 give 2 inborn and 2 acquired skills.
            skillIds = new List<int>(bossData.bossConfig.inbornSkills);

            skillLvs = new byte[totalSkillLv];
            for (int i = 0; i < skillLvs.Length && totalSkillLvTemp > 0; totalSkillLvTemp--, i++)
            {
                skillLvs[i] = (byte)(skillLvs[i] + 1);
            }
            // The acquired skills are drawn without replacement, so a skill id picked here is not
            // repeated.
            List<int> acquiredSkills = new List<int>(bossData.bossConfig.acquiredSkills);
            while (skillIds.Count < skillLvs.Length && acquiredSkills.Count > 0)
            {
                int cid = UnityEngine.Random.Range(0, acquiredSkills.Count);
                int sId = acquiredSkills[cid];
                acquiredSkills.Remove(sId);
                skillIds.Add(sId);
            }

        }
        else if (totalSkillLv >= skillCount)//技能全加至目标最大等级。然后随机技能进行添加等级到最大
        {
            // Budget of at least skillCount: one level array per slot, filled either to max
            // everywhere or with Lv1 plus random extras.
            skillLvs = new byte[skillCount];

            // For example, skillCount 5 and skillMaxLv 3 give a cap of 15; a budget of 15 or more
            // sets every slot to 3 and spends nothing.
            if (totalSkillLv >= skillCount * BattleDataManager.Instance.skillMaxLv)
            {
                for (int i = 0; i < skillLvs.Length; i++)
                {
                    skillLvs[i] = (byte)BattleDataManager.Instance.skillMaxLv;
                }
            }
            else
            {
                // Every slot first gets Lv1. For example, a budget of 9 over 5 slots leaves 4
                // spare levels for the random pass.
                for (int i = 0; i < skillLvs.Length && totalSkillLvTemp > 0; totalSkillLvTemp--, i++)
                {
                    skillLvs[i] = (byte)(skillLvs[i] + 1);
                }

                if (totalSkillLvTemp > 0)
                {
                    // Caps the random pass at 32767 iterations.
                    short stackFlow = 0x7fff;
                    List<BossSkillLv> skillLvList = new List<BossSkillLv>();
                    for (int i = 0; i < skillLvs.Length; i++)
                    {
                        BossSkillLv skillLv = new BossSkillLv { skillLv = skillLvs[i], index = i };
                        skillLvList.Add(skillLv);
                    }

                    // Each pass adds a level to a random slot below max. A slot that reaches max
                    // is written back and dropped from the list, so later picks go to slots that
                    // can still grow.
                    while (totalSkillLvTemp > 0 && skillLvList.Count > 0 && stackFlow-- > 0)
                    {
                        int startIndex = UnityEngine.Random.Range(0, skillLvList.Count);
                        BossSkillLv skillLv = skillLvList[startIndex];
                        if (skillLv.skillLv < BattleDataManager.Instance.skillMaxLv)
                        {
                            skillLv.skillLv++;
                            totalSkillLvTemp--;
                            if (skillLv.skillLv >= BattleDataManager.Instance.skillMaxLv)
                            {
                                skillLvs[skillLv.index] = skillLv.skillLv;
                                skillLvList.Remove(skillLv);
                            }
                        }
                    }

                    //剩余的技能添加
                    while (skillLvList.Count > 0)
                    {
                        // Slots that never reached max still hold their level only in the working
                        // list; this copies them back into skillLvs.
                        var item = skillLvList[0];
                        skillLvs[item.index] = item.skillLv;
                        skillLvList.Remove(item);
                    }
                }
            }
        }
        else
        {
            skillLvs = new byte[totalSkillLv];

            // Drops random ids until the id count matches the level array.
            while (skillIds.Count > totalSkillLv)//删除掉多余的
            {
                int skillIndex = UnityEngine.Random.Range(0, skillIds.Count);
                skillIds.RemoveAt(skillIndex);
            }

            for (int i = 0; i < skillLvs.Length && totalSkillLvTemp > 0; totalSkillLvTemp--, i++)
            {
                skillLvs[i] = (byte)(skillLvs[i] + 1);
            }
        }

        // Ids and levels are paired by index below; a length mismatch is only logged, and pairing
        // stops at the shorter list.
        if (skillIds.Count != skillLvs.Length)
        {
            Debug.Log("<color=red>boos技能ID和等级数量不对</color>");
        }

        stringBuilder.Clear();
        stringBuilder.Append("boss技能加载：").AppendLine();
        // The id at position i gets the level at position i.
        for (int i = 0; i < skillIds.Count && i < skillLvs.Length; i++)
        {
            // Skills whose level stayed 0 are not registered.
            if (skillLvs[i] > 0)
            {
                int skillId = skillIds[i];
                var skillData = bossSkillDatas.AddLevelsSkill(skillId, skillLvs[i]);

                stringBuilder.Append(skillData.skillName).Append("=>Lv").Append(skillLvs[i])
                    .AppendLine();
            }

        }

        Debug.Log(stringBuilder.ToString());
        stringBuilder.Clear();
    }

    /// <summary>
    /// 使用开始的技能(包括渡劫)
    /// </summary>
    internal virtual void UseBeginSkills()
    {
        // Use counts are reset before anything fires: a once skill gets one use, and every other
        // skill gets int.MaxValue.
        UpdateAllSkillUseCount();
        StartCoroutine(IE_UseBeginSkills());

        // The HP-below and HP-above thresholds are evaluated once at battle start with this
        // monster's HP, passing condition target 0.
        UseSkills_102Or103(getHp, getHpMax, 0, 102);
        UseSkills_102Or103(getHp, getHpMax, 0, 103);
    }

    IEnumerator IE_UseBeginSkills()
    {
        // A single wait object is shared, spacing the start skills 0.1 s apart so each one's popup
        // shows separately.
        WaitForSeconds wait01 = new WaitForSeconds(0.1f);

        // Condition 1 skills are applied one at a time with a popup, and the data and display are
        // refreshed after each.
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(1);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (var item in battleSkillDatas)
            {
                if (item.skill_Lv > 0)
                {
                    UseSkill(item);
                    var uiText = ShowPassiveSkillStyle(item.skill_ID.ToString()).GetComponentInChildren<UIText>();
                    if (uiText != null) uiText.SetText(item.configSkill.skillName);
                    enemyData.UpdateDatas();
                    UpdateShowAll();

                    yield return wait01;
                }
            }
        }

        // The timed condition 101 skills are scheduled only after every start skill has been
        // applied.
        UseSkills_101();

        yield return null;
    }

    void UseSkill(BattleSkillData item)
    {
        // Applies only self-targeted skills whose condition id is below 100; anything else is
        // ignored.
        if (item.skill_Lv <= 0) return;
        // 目标0是自身
        if (item.configSkill.condition[0] < 100 && item.configSkill.target == 0)
        {
            // effect[1] of 0 writes to the ratio stat block; any other value writes to the flat
            // stat block.
            BaseRoleData roleData = item.configSkill.effect[1] == 0 ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData;

            int changeParamType = item.changeParamType;
            // Effect value is the base effect[2] scaled by the level's rate. For example, 0.1 at
            // rate 2 gives 0.2.
            var skillEffectValueParam = item.configSkill.effect[2] * item.configSkillLv.skillEffectRate;

            //复活点
            if (changeParamType == (int)AttributeType.Revive)
            {
                enemyData.AddRevive(skillEffectValueParam);
            }
            else
            {
                roleData[changeParamType] += skillEffectValueParam;
            }

            Debug.Log("使用了技能" + item.configSkill.skillName);
        }
    }

    /// <summary>
    /// 更新全部boss技能使用次数
    /// </summary>
    void UpdateAllSkillUseCount()
    {
        // Once skills (once == 1) get one use; every other skill gets int.MaxValue, which is
        // treated as unlimited.
        foreach (var item in bossSkillDatas.dicSkillIdAndSkillDatas)
        {
            if (item.Value.skill_Lv > 0)
            {
                item.Value.canUseCount = item.Value.configSkill.once == 1 ? 1 : int.MaxValue;
            }
        }
    }


    /// <summary>
    /// 使用技能触发 - 通过改变配置条件编号
    /// </summary>
    /// <param name="conditionId">条件编号：1一直释放 2时间触发 3血量触发 4技能触发</param>
    public void UseSkillsByConditionId(int conditionId, string strLogTitle = "【技能】")
    {
        // Applies every leveled skill for this condition id at once, then refreshes the data and
        // display a single time at the end.
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(conditionId);
        
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            // Sorted by effect[0], the attribute type, in descending order, so higher-numbered
            // attributes are applied first.
            battleSkillDatas = battleSkillDatas.OrderByDescending(item => item.configSkill.effect[0]).ToList();

            foreach (var item in battleSkillDatas)
            {
                if (item.skill_Lv > 0)
                {
                    BaseRoleData roleData = item.configSkill.effect[1] == 0 ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData;

                    int attType = (int)item.configSkill.effect[0];
                    var skillEffectValue = item.configSkill.effect[2] * item.configSkillLv.skillEffectRate;

                    if (attType == (int)AttributeType.Revive)
                    {
                        enemyData.AddRevive(skillEffectValue);
                    }
                    else if (attType == 1)
                    {
                        // Attribute 1 both raises the stat and heals. In ratio mode the heal is
                        // scaled by max HP; for example, 0.2 with HPMax 1000 heals 200.
                        double changeValue = item.configSkill.effect[1] == 0 ? skillEffectValue * getHpMax : skillEffectValue;
                        roleData[attType] += skillEffectValue;
                        AddHp(changeValue);
                    }
                    else if (attType == (int)AttributeType.HP)
                    {
                        double changeValue = item.configSkill.effect[1] == 0 ? skillEffectValue * getHpMax : skillEffectValue;
                        AddHp(changeValue);
                    }
                    else
                    {
                        roleData[attType] += skillEffectValue;
                    }
                    Debug.Log(string.Format("{0}【{1}=>{2}】=>{3}", strLogTitle, item.skill_ID, item.configSkill.skillName, skillEffectValue));
                }
            }

            // Refreshes once for the whole batch, only when at least one skill was found.
            enemyData.UpdateDatas();
            UpdateShowAll();
        }
    }

    /// <summary>
    /// 使用技能101
    /// </summary>
    void UseSkills_101()
    {
        // Schedules the timed skills for condition 101 (started from the coroutine in
        // UseBeginSkills).
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(101);
        
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            // The timer list is emptied before this method adds its repeating timers.
            battleSkillTimers.Clear();

            foreach (var item in battleSkillDatas)
            {
                // Self-targeted skills with an interval start a repeating loop after a delay;
                // those without an interval apply their effect once, right away.
                if (item.configSkill.target == 0)
                {
                    if (item.configSkill.interval > 0)
                    {
                        //开始时间
                        float startTime = item.configSkill.condition[2];
                        // A start delay of 0 or less is raised to 0.02 s, so the timer always
                        // waits a short moment.
                        if (startTime <= 0) startTime = 0.02f;
                        XTimer.In(startTime, 1, x => UseSkills_101_TargetSelfLoop(item));
                    }
                    else
                    {
                        // Revive points go to the revive counter; every other type goes into a
                        // stat block.
                        if (item.changeParamType == (int)AttributeType.Revive)
                        {
                            enemyData.AddRevive(item.skillEffectLastValue);
                        }
                        else
                        {
                            (item.isEffectRate ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                            enemyData.UpdateDatas();
                            if (item.configSkill.status != null && item.configSkill.status.Length >= 2)
                                AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                            UpdateShowAll();
                        }
                    }
                }
                else
                {
                    // Attack skills with an interval repeat up to ushort.MaxValue times, and each
                    // repeat checks IsCanUseSkill inside UseAttackTypeSkill.
                    if (item.configSkill.interval > 0)
                    {
                        var timer = XTimer.In(item.configSkill.interval, ushort.MaxValue, x =>
                        {
                            UseAttackTypeSkill(item);
                        });
                        battleSkillTimers.Add(timer);
                    }
                    else
                    {
                        // Attack skills without an interval fire once after the condition[2]
                        // delay, floored at 0.02 s.
                        float startTime = item.configSkill.condition[2];
                        if (startTime <= 0) startTime = 0.02f;
                        XTimer.In(startTime, 1, x =>
                        {
                            UseAttackTypeSkill(item);
                        });
                    }
                }
            }

        }
    }

    /// <summary>
    /// 使用技能101目标自己，在持续时间内触发效果间隔
    /// </summary>
    void UseSkills_101_TargetSelfLoop(BattleSkillData item)
    {
        //条件计时器
        var timer = XTimer.In(item.configSkill.interval, ushort.MaxValue, x =>
        {
            // Ticks during stun, skill lock, death or a finished battle are skipped, but the timer
            // keeps running.
            if (!IsCanUseSkill())
            {
                return;
            }

            // HP skills heal each tick; in ratio mode the heal scales with current max HP.
            if (item.changeParamType == (int)AttributeType.HP)//生命值
            {
                double changeValue = item.isEffectRate ? item.skillEffectLastValue * enemyData.lastEnemyData.HPMax : item.skillEffectLastValue;
                AddHp(changeValue);
            }
            else
            {
                // A time of 0 or less means the stat change is permanent and stacks on every tick.
                if (item.configSkill.time <= 0)
                {
                    (item.isEffectRate ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                    enemyData.UpdateDatas();
                    if (item.configSkill.status != null && item.configSkill.status.Length >= 2)
                        AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                }

                else
                {
                    // A time above 0 adds a buff for that many seconds; a separate one-shot timer
                    // removes this exact buff object afterwards.
                    BuffData buffData = new BuffData
                    {
                        buffValue = item.skillEffectLastValue,
                        skillID = item.skill_ID,
                        type = item.changeParamType,
                        valueOrRate = item.configSkill.effect[1]
                    };
                    enemyData.buffDatas.buffs.Add(buffData);
                    enemyData.UpdateDatas();
                    UpdateShowAll();
                    XTimer.In(item.configSkill.time, 1, b =>
                    {
                        enemyData.buffDatas.buffs.Remove(buffData);
                        enemyData.UpdateDatas();
                        UpdateShowAll();
                    });
                }

                UpdateShowAll();
            }

            if (item.configSkill.status != null) AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
        });

        battleSkillTimers.Add(timer);
    }


    /// <summary>
    /// 使用技能104，需要条件，目标是怪物本身。
    /// 目标是攻击目标的触发，目前只支持触发debuff技能,所以触发的技能添加单个目标添加debuff
    /// </summary>
    void UseSkills_104(float conditionTarget = 1)
    {
        // Condition 104 fires on a hit: target 1 is passed when this monster is struck, and 0 when
        // the hero takes a normal attack.
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(104);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (var item in battleSkillDatas)
            {
                // Each skill must match the side, pass its probability roll (Random.value < prob)
                // and have uses left.
                if (item.configSkill.condition[1] == conditionTarget && UnityEngine.Random.value < item.configSkill.prob && item.canUseCount > 0)
                {
                    // Target 0 applies the effect to this monster; anything else acts on the
                    // current hero.
                    if (item.configSkill.target == 0)
                    {
                        if (item.changeParamType == (int)AttributeType.HP)//生命值
                        {
                            double changeValue = item.isEffectRate ? item.skillEffectLastValue * enemyData.lastEnemyData.HPMax : item.skillEffectLastValue;
                            AddHp(changeValue);
                        }
                        else
                        {
                            (item.isEffectRate ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                            enemyData.UpdateDatas();
                            AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                            UpdateShowAll();
                        }
                    }
                    else
                    {
                        // Once skills only fire if they deal damage (effect[0] == 0), and they
                        // spend a use when they do.
                        if (item.configSkill.once == 1)
                        {
                            if (item.configSkill.effect[0] == 0)
                            {
                                UseAttackTypeSkill(item);
                                item.canUseCount--;
                            }
                        }
                        else
                        {
                            // Repeatable skills with a duration put a debuff on the hero and
                            // remove that same object after time seconds; the rest go through the
                            // attack-skill path.
                            if (item.configSkill.time > 0)
                            {
                                DebuffData debuffData = new DebuffData
                                {
                                    debuffValue = item.skillEffectLastValue,
                                    type = item.changeParamType,
                                    valueOrRate = item.configSkill.effect[1]
                                };
                                currentTarget.AddDebuff(debuffData);

                                XTimer.In(item.configSkill.time, 1, x =>
                                {
                                    currentTarget.RemoveDebuff(debuffData);
                                });
                            }
                            else
                            {
                                UseAttackTypeSkill(item);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 使用技能102、103，hp事件触发技能
    /// </summary>
    /// <param name="conditionTarget">条件目标：1施加给怪物自身 0施加给主角</param>
    protected void UseSkills_102Or103(double hp, double hpMax, float conditionTarget = 1, int conditionId = 102)
    {
        // Fires HP-threshold skills: id 102 when the HP ratio is below condition[2], and 103 when
        // it is above.
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(conditionId);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            // For example, HP 300 and max 1000 give 0.3, so a 102 skill with threshold 0.5 passes
            // and a 103 skill with threshold 0.5 does not.
            double hpPercent = hp / hpMax;

            foreach (var item in battleSkillDatas)
            {
                // The probability roll and use count gate both applying and removing the buff, so
                // a buff is only removed on a call where the roll passes and the threshold fails.
                if (item.configSkill.condition[1] == conditionTarget && UnityEngine.Random.value < item.configSkill.prob && item.canUseCount > 0)
                {
                    if (item.configSkill.target == 0)
                    {
                        bool canUse = false;

                        // Condition ids other than 102 and 103 leave canUse false.
                        if (conditionId == 102)//生命值-低于
                        {
                            canUse = hpPercent < item.configSkill.condition[2];
                        }
                        else if (conditionId == 103)//生命值-高于
                        {
                            canUse = hpPercent > item.configSkill.condition[2];
                        }

                        // HP skills heal each time the threshold holds. A heal here calls AddHp,
                        // which checks the thresholds again.
                        if (item.changeParamType == (int)AttributeType.HP)//生命值
                        {
                            if (canUse)
                            {
                                if (item.configSkill.once > 0)
                                    item.canUseCount--;
                                double changeValue = item.isEffectRate ? item.skillEffectLastValue * enemyData.lastEnemyData.HPMax : item.skillEffectLastValue;
                                AddHp(changeValue);
                            }
                        }
                        else
                        {
                            // At most one buff per skill id is kept: it is added when the
                            // threshold holds and none exists, and removed once the threshold
                            // stops holding.
                            var findBuffData = enemyData.buffDatas.buffs.FirstOrDefault(x => x.skillID == item.skill_ID);
                            if (canUse)//到达条件有buff
                            {
                                if (item.configSkill.once > 0)
                                    item.canUseCount--;
                                if (findBuffData == null)
                                {
                                    BuffData buffData = new BuffData
                                    {
                                        skillID = item.skill_ID,
                                        buffValue = item.skillEffectLastValue,
                                        type = item.changeParamType,
                                        valueOrRate = item.configSkill.effect[1]
                                    };
                                    enemyData.buffDatas.buffs.Add(buffData);
                                }
                            }
                            else//到达条件移除buff
                            {
                                // Buffs are removed here without spending a use.
                                if (findBuffData != null)
                                {
                                    enemyData.buffDatas.buffs.Remove(findBuffData);
                                }

                            }

                            enemyData.UpdateDatas();
                            UpdateShowAll();
                        }
                    }
                    else
                    {
                        // On the non-self side only once skills that deal damage fire, and only
                        // while the threshold holds.
                        if (item.configSkill.once == 1)
                        {
                            // 102 fires below the threshold and 103 above it.
                            bool canUse = conditionId == 102 ? hpPercent < item.configSkill.condition[2] : hpPercent > item.configSkill.condition[2];

                            if (item.configSkill.effect[0] == 0 && canUse)
                            {
                                if (item.configSkill.once > 0)
                                    item.canUseCount--;
                                UseAttackTypeSkill(item);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 使用技能105、106，触发技能（闪避,冲击等）
    /// </summary>
    /// <param name="conditionTarget">条件目标:1施加给自身 0施加给攻击目标</param>
    protected void UseSkills_105Or106(float conditionTarget, int conditionId = 105)
    {
        // Fires dodge (105) and crit (106) skills; conditionTarget tells which side's dodge or
        // crit triggered the call.
        List<BattleSkillData> battleSkillDatas = bossSkillDatas.GetSkillsByConditionId(conditionId);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (var item in battleSkillDatas)
            {
                // Same gate as 104: side match, probability roll and remaining uses.
                if (item.configSkill.condition[1] == conditionTarget && UnityEngine.Random.value < item.configSkill.prob && item.canUseCount > 0)
                {

                    if (item.configSkill.target == 0)
                    {
                        if (item.changeParamType == (int)AttributeType.HP)//生命值
                        {
                            double changeValue = item.isEffectRate ? item.skillEffectLastValue * getHpMax : item.skillEffectLastValue;
                            AddHp(changeValue);
                        }
                        else
                        {
                            (item.isEffectRate ? enemyData.battleGetRoleDataRatio : enemyData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                            enemyData.UpdateDatas();
                            AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                            UpdateShowAll();
                        }
                    }
                    else
                    {
                        if (item.configSkill.effect[0] == 0)//伤害类型
                        {
                            UseAttackTypeSkill(item);
                        }
                    }
                    // A use is spent once the gate passes, even if no effect ran because effect[0]
                    // was not 0 on the non-self side.
                    if (item.configSkill.once > 0)
                        item.canUseCount--;
                }
            }
        }
    }

    /// <summary>
    /// 使用技能 - 作用目标是目标，并基于effect的属性表现
    /// </summary>
    protected virtual void UseAttackTypeSkill(BattleSkillData battleSkillData)
    {
        // effect[0]：0是伤害，1增加减少唯一攻击，2增加减少唯一血量
        if (!IsCanUseSkill())
        {
            return;
        }

        // Returns early if the transform is missing, so nothing is spawned on a destroyed actor.
        if (transform == null) return;

        // Fires only while the hero is alive; otherwise nothing happens and nothing is spent.
        if (currentTarget.heroBattleData.isDie == false)
        {
            PlaySkillAudio(battleSkillData.skill_ID);

            // A pooled effect named after the skill id flies from this monster to the hero,
            // carrying the skill name as its label.
            var skillEff = GetSkillEffect(battleSkillData.skill_ID.ToString());
            skillEff.transform.position = transform.position;
            skillEff.SetActive(true);

            var uiText = skillEff.GetComponentInChildren<UIText>();
            uiText.SetText(battleSkillData.configSkill.skillName);

            // For skill id 2210 the status goes to this monster here rather than to the hero on
            // impact.
            if (battleSkillData.skill_ID == 2210)
                AddStatus(battleSkillData.configSkill.status, battleSkillData.configSkillLv.statusTimeRate);

            // All effects land only when the tween completes after skillMoveTime, not when the
            // skill is cast.
            skillEff.transform.DOMove(currentTarget.transform.position, skillMoveTime).OnComplete(() =>
            {
                skillEff.SetActive(false);

                // effect[0] of 0 deals damage; in ratio mode it scales by the hero's max HP. For
                // example, 0.1 against HPMax 2000 deals 200.
                if (battleSkillData.configSkill.effect[0] == 0)
                {
                    double changeValue = battleSkillData.isEffectRate ? battleSkillData.skillEffectLastValue * currentTarget.heroBattleData.battleLastRoleData.HPMax : battleSkillData.skillEffectLastValue;
                    // Only dodge-triggered skills (condition 105) may crit.
                    bool isCanCrit = battleSkillData.configSkill.condition[0] == 105;

                    currentTarget.BeHurtSkillDamage(enemyData, changeValue, isCanCrit, battleSkillData.skill_ID);
                }
                else
                {
                    // A non-damage effect becomes a hero debuff, which is removed after
                    // configSkill.time seconds.
                    DebuffData debuffData = new DebuffData
                    {
                        skillID = battleSkillData.skill_ID,
                        debuffValue = battleSkillData.skillEffectLastValue,
                        type = battleSkillData.changeParamType,
                        valueOrRate = battleSkillData.configSkill.effect[1]
                    };
                    currentTarget.AddDebuff(debuffData);
                    XTimer.In(battleSkillData.configSkill.time, 1, x => currentTarget.RemoveDebuff(debuffData));
                }

                if (battleSkillData.configSkill.status != null && battleSkillData.skill_ID != 2210)
                    currentTarget.AddStatus(battleSkillData.configSkill.status, battleSkillData.configSkillLv.statusTimeRate);
            });

        }
    }

    /// <summary>
    /// 创建这个角色肖像到头像容器
    /// </summary>
    protected override void CreateActorPortrait()
    {
        //清除旧的
        if (actorImg.transform.childCount > 0) Destroy(actorImg.transform.GetChild(0).gameObject);

        // The resource path is the boss prefix plus bossId, or the monster prefix plus monster
        // type.
        stringBuilder.Clear();
        stringBuilder.Append(bossData != null ? "Battle/BattleMonster/BattleBoss_" : "Battle/BattleMonster/BattleMonster_")
            .Append(bossData != null ? bossData.bossConfig.bossId : enemyData.monsterConfig.type);
        var go = Resources.Load<GameObject>(stringBuilder.ToString());
        if (go == null)
        {
            Debug.LogError("这个资源路径为null" + stringBuilder.ToString());
        }
        var portrait = Instantiate(go);

        // The base image is hidden because the instantiated prefab draws the portrait instead.
        actorImg.enabled = false;
        portrait.transform.SetParent(actorImg.transform, false);
        portrait.transform.localScale = Vector3.one;
        portrait.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        //怪物头像图片
        imgPortrait = portrait.transform.Find("imgPortrait").GetComponent<Image>();

        //攻击特效的获取
        if (attackEffPool == null)
        {
            // The effect pools are built only on the first call, so later calls with new data
            // reuse the same templates.
            atkEffect = this.transform.Find("attackEffs/atkEffect");
            attackEffsParent = this.transform.Find("attackEffs");
            attackEffPool = new GObjPool<RectTransform>(atkEffect.gameObject);
        }

        // The hit-effect pool also keeps hitEffect, whose parent UpdateLogic uses to place spawned
        // hit effects.
        if (hitEffPool == null)
        {
            hitEffect = this.transform.Find("hitEffs/MonsterAttack");
            hitEffPool = new GObjPool<RectTransform>(hitEffect.gameObject);
        }
    }

    private void OnAddStatus(RoleStatusData statusData)
    {
        StartShowStatus(statusData);
    }

    private void On_actionBeHurtInfo(BeHurtInfo info)
    {
        //如果不是闪避
        if (info.isDodge == false)
        {
            // Damage is shown as a negative number; the last argument is 1 for a crit and 0
            // otherwise.
            Messenger.Broadcast<Vector3, double, int>("ShowNumberText", textHpValue.transform.position, -info.lastDamage, info.isCrit ? 1 : 0);
            UpdateShowHp();
        }

        // When this monster dodges, 105 skills with target 0 are fired.
        if (info.isDodge)//闪避
        {
            ShowStatusName(StatusNames.dodge);
            UseSkills_105Or106(0, 105);
        }
        // When the hero crits this monster, 106 skills with target 1 are fired.
        if (info.isCrit)//暴击
        {
            UseSkills_105Or106(1, 106);
        }
    }

    /// <summary>
    /// 通过技能表状态
    /// </summary>
    /// <param name="status"></param>
    public override void AddStatus(float[] status, float rate = 1f)
    {
        // Invincibility and skill immunity both block every status.
        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.Invincibility))
        {
            return;
        }

        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.SkillImmune))
        {
            return;
        }

        // status[0] is the status type, and status[1] is scaled by rate (the level's
        // statusTimeRate at the call sites).
        if (status != null && status.Length >= 2)
        {
            RoleStatusType statusType = (RoleStatusType)status[0];

            enemyData.enemyStatusDatas.AddStatus(statusType, status[1] * rate);
        }
    }

    protected override void UpdateShowAll(BaseRoleData roleData)
    {
        base.UpdateShowAll(roleData);

        // The mini panel mirrors the same stats as the main display.
        if (miniParam != null)
        {
            miniParam.UpdateShow(roleData);
        }
    }

    internal override void UpdateShowHp()
    {
        // Uses the current combat stats, not the base ones.
        BaseRoleData roleData = enemyData.lastEnemyData;
        UpdateShowHp(roleData.HP, roleData.HPMax);
    }

    /// <summary>
    /// 增加血量
    /// </summary>
    public override void AddHp(double hpChangeValue, bool isShowText = true)
    {
        // A dead monster gets no healing, and no threshold skills are triggered.
        if (enemyData.isDie)
        {
            return;
        }

        // Negative values do damage; ClampHp keeps the result within range.
        enemyData.lastEnemyData.HP += hpChangeValue;
        enemyData.lastEnemyData.ClampHp();

        UpdateShowHp();
        // Every HP change checks both HP thresholds again with this monster's HP.
        UseSkills_102Or103(getHp, getHpMax, 0, 102);
        UseSkills_102Or103(getHp, getHpMax, 0, 103);

        // Only heals of 0.1 or more show a green number (style 2); damage shows through the
        // hurt-info callback instead.
        if (isShowText && hpChangeValue >= 0.1f)
        {
            Messenger.Broadcast<Vector3, double, int>("ShowNumberText", textHpValue.transform.position, hpChangeValue, 2);
        }
    }

    internal override void UpdateLogic(float deltaTime)
    {
        // Advances the enemy data's timers, including the attack timer checked below.
        enemyData.Update(deltaTime);
        // 计算对英雄的伤害
        if (enemyData.lastEnemyData.attackTime.isCanAtk)
        {
            // When stunned, the method returns before Reset, so the attack stays ready and fires
            // on the first frame without stun.
            if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.Stuned))
            {
                return;
            }
            
            PlayAttackAudio();

            // Damage is applied in the attack effect's completion callback, not on the frame the
            // attack starts.
            AttackEff(currentTarget.transform.position, () =>
            {
                RectTransform newGO = hitEffPool.GetObj();
                newGO.transform.SetParent(hitEffect.parent, false);
                newGO.transform.position = currentTarget.transform.position;
                newGO.gameObject.SetActive(true);

                // Each hit effect goes back to the pool after 0.2 s.
                XTimer.In(0.2f, 1, x => hitEffPool.Recycle(newGO));

                currentTarget.BeHurt(enemyData);
                currentTarget.UpdateShowHp();
            });

            // The timer restarts as soon as the attack starts, without waiting for it to land.
            enemyData.lastEnemyData.attackTime.Reset();
        }
    }

    internal BeHurtInfo BeHurt(HeroBattleData heroBattleData)
    {
        // An empty info is returned when invincible or under no-hurt, so no hit animation, reflect
        // or skill trigger happens.
        BeHurtInfo info = new BeHurtInfo();

        //无敌状态
        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.Invincibility))
        {
            ShowStatusName("无敌");
            return info;
        }

        //免伤状态
        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.NoHurt))
        {
            ShowStatusName("免伤");
            return info;
        }
        BeHurtAnm();

        // The enemy data works out the dodge, crit, final damage and reflect amount.
        info = enemyData.BeHurt(heroBattleData);

        //反伤
        if (info.reflectDamage > 0)
        {
            // Reflected damage goes back to a living hero as non-crit skill damage with skill id
            // -1.
            if (currentTarget.heroBattleData.isDie == false)
            {
                currentTarget.BeHurtSkillDamage(enemyData, info.reflectDamage, false, -1);
            }
        }

        // Passes false to mark a normal hit rather than a skill hit.
        onBeHurtInfoToTarget?.Invoke(info, false);

        // Being hit fires condition 104 skills with target 1, and then rechecks the HP thresholds.
        UseSkills_104(1);

        UseSkills_102Or103(getHp, getHpMax, 0, 102);
        UseSkills_102Or103(getHp, getHpMax, 0, 103);

        return info;
    }

    internal BeHurtInfo BeHurtSkillDamage(HeroBattleData heroBattleData, double skillDamage, int skillID = 0, bool isCanCrit = true)
    {
        // Skill damage skips the no-hurt check and does not trigger 104.
        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.Invincibility))
        {
            ShowStatusName("无敌");
            return new BeHurtInfo();
        }
        BeHurtAnm();

        // The argument order differs from this method's own: isCanCrit comes before skillID.
        var info = enemyData.BeHurtSkillDamage(heroBattleData, skillDamage, isCanCrit, skillID);

        onBeHurtInfoToTarget?.Invoke(info, true);
        UseSkills_102Or103(getHp, getHpMax, 0, 102);
        UseSkills_102Or103(getHp, getHpMax, 0, 103);

        return info;
    }


    internal void SetTarget(BattleActorHero actorHero)
    {
        // The hero's hurt listener is assigned, not added, so only the most recent monster to call
        // this gets the hero's hurt events.
        currentTarget = actorHero;

        //添加相应的监听的事件
        actorHero.onBeHurtInfoToTarget = OnHeroBeHurt;
    }

    private void OnHeroBeHurt(BeHurtInfo info, bool isSkill)
    {
        // Life steal: the damage the hero just took is turned into healing through suckBlood, and
        // any heal above zero goes through AddHp.
        if (info.lastDamage > 0)
        {
            double damage = enemyData.lastEnemyData.Get_suckBloodValue(info.lastDamage, enemyData.lastEnemyData.suckBlood);

            if (damage > 0)
            {
                AddHp(damage);
            }
        }

        ConfigManager.Skills.TryGetValue(info.attackType, out var skill);

        // Only normal attacks on the hero fire condition 104 with target 0.
        if (isSkill == false)
        {
            UseSkills_104(0);
        }

        // Uses the hero's HP ratio with condition target 1, so 102 skills can also react to the
        // hero's health.
        UseSkills_102Or103(currentTarget.getHp, currentTarget.getHpMax, 1, 102);

        // The sides are reversed from On_actionBeHurtInfo: a hero dodge fires 105 with target 1,
        // and a hero crit fires 106 with target 0.
        if (info.isDodge)//闪避
        {
            UseSkills_105Or106(1, 105);
        }
        if (info.isCrit)//暴击
        {
            UseSkills_105Or106(0, 106);
        }
    }

    /// <summary>
    /// Always shows the current combat stats.
    /// </summary>
    internal override void UpdateShowAll()
    {
        UpdateShowAll(enemyData.lastEnemyData);
    }

    internal override bool IsCanUseSkill()
    {
        // Skills stop while stunned, skill-locked or dead, and after the battle ends.
        if (enemyData.enemyStatusDatas.HasStatus(RoleStatusType.Stuned)
            || enemyData.enemyStatusDatas.HasStatus(RoleStatusType.CannotUseSkill) ||
            enemyData.isDie)
            return false;
        if (BattleDataManager.Instance.isEnd)
            return false;

        // A missing target does not block skills here; only a dead one does.
        if (currentTarget != null && currentTarget.heroBattleData.isDie) return false;

        return true;
    }

    internal void AddDebuff(DebuffData debuffData)
    {
        // The debuff takes effect through UpdateDatas; RemoveDebuff undoes it by removing the same
        // object reference.
        enemyData.debuffDatas.debuffs.Add(debuffData);
        enemyData.UpdateDatas();
        UpdateShowAll();
    }

    internal void RemoveDebuff(DebuffData debuffData)
    {
        // Removal matches the debuff object stored by AddDebuff.
        enemyData.debuffDatas.debuffs.Remove(debuffData);
        enemyData.UpdateDatas();
        UpdateShowAll();
    }

    public override void ReviveRole()
    {
        // The base class is revived first, then the enemy data, and only then are the revive
        // skills (condition 4) applied.
        base.ReviveRole();

        enemyData.ReviveRole();
        UpdateShowAll();
        ShowPassiveSkillStyle("Revive");
        // Revive skills run before the top-up below, so a max HP boost from them is filled too.
        UseSkillsByConditionId(4, "【复活生效的技能】");

        // Heals straight to full without a number popup; this goes through AddHp, so the HP
        // thresholds are checked again.
        if (getHp < getHpMax)
        {
            double changeValue = getHpMax - getHp;
            AddHp(changeValue, false);
        }
    }

    internal override void PlayAttackAudio() 
    {
        // Every monster plays the same attack sound.
        MonoSingleton<SoundManager>.Instance.PlaySound("guaiWuGongJi");
    }
}
