/*
 * Runs four skills for one hero. BeginNewBattle starts two timers: one for a delayed strike that
 * also applies a status effect (1034), and one for a stacking attribute buff (1033). A third skill
 * puts a timed debuff (1031) on the target after every normal hit. Both timer callbacks return
 * early when IsCanUseSkill is false. StopBattleSkill cancels both timers and hides the 1034
 * effect.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BattleActorHero_4 : BattleActorHero
{
    public XTimer.TimerAction timerAction_1034 { get; private set; }

    private BattleSkillData battleHeroSkillData_1031;
    private BattleSkillData battleHeroSkillData_1032;
    private BattleSkillData battleHeroSkillData_1033;
    private BattleSkillData battleHeroSkillData_1034;

    private double skillDamage_1034;
    private float skillStatusTime_1034;
    /// <summary>
    /// Holds the last 1034 effect shown, so StopBattleSkill can hide it if it is still visible when
    /// the battle stops.
    /// </summary>
    private GameObject skillStyle_1034;
    private XTimer.TimerAction timerAction_1033;
    /// <summary>
    /// Running total of the 1033 gains added by its timer.
    /// </summary>
    private float skillEffect_1033_Sum;

    protected override void LoadHeroSkills()
    {
        base.LoadHeroSkills();
        battleHeroSkillData_1031 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1031);
        battleHeroSkillData_1032 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1032);
        battleHeroSkillData_1033 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1033);
        battleHeroSkillData_1034 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1034);
    }

    protected override void BeginNewBattle()
    {
        if (battleHeroSkillData_1034 != null && battleHeroSkillData_1034.skill_Lv > 0)
        {
            if (timerAction_1034 != null)
            {
                timerAction_1034.Cancel();
            }

            // The tick period comes from the skill's interval setting rather than a fixed value.
            float intervalTime = battleHeroSkillData_1034.configSkill.interval;
            timerAction_1034 = XTimer.In(intervalTime, ushort.MaxValue, (x) =>
            {
                if (!IsCanUseSkill()) return;
                if (!heroBattleData.isDie && !currentTarget.enemyData.isDie)
                {
                    skillStyle_1034 = GetSkillEffect("1034");
                    skillStyle_1034.transform.position = transform.position;
                    skillStyle_1034.gameObject.SetActive(true);

                    // The hit comes 0.55 seconds after the effect appears, so the damage and the
                    // status land after the visual has started.
                    XTimer.In(0.55f, 1, (a) =>
                    {
                        SkillHit_1034();
                        skillStyle_1034.gameObject.SetActive(false);
                    });
                }
            });
        }
        if (battleHeroSkillData_1033 != null && battleHeroSkillData_1033.skill_Lv > 0)
        {
            if (timerAction_1033 != null)
            {
                timerAction_1033.Cancel();
            }

            float intervalTime = battleHeroSkillData_1033.configSkill.interval;
            timerAction_1033 = XTimer.In(intervalTime, ushort.MaxValue, (x) =>
            {
                if (!IsCanUseSkill()) return;
                float skillEffect_1033 = battleHeroSkillData_1033.configSkill.effect[2] * battleHeroSkillData_1033.configSkillLv.skillEffectRate;

                BaseRoleData baseRoleData = battleHeroSkillData_1033.configSkill.effect[1] == 1 ? heroBattleData.battleGetRoleData :
                    heroBattleData.battleGetRoleDataRatio;

                int key = (int)battleHeroSkillData_1033.configSkill.effect[0];
                // Each tick adds again without taking back the previous gain, so the bonus grows:
                // effect[2] 0.05 at rate 1 adds 0.05 per tick, which is 0.2 after four ticks. An
                // effect[1] of 1 picks the flat data; any other value picks the ratio data.
                baseRoleData[key] += skillEffect_1033;
                skillEffect_1033_Sum += skillEffect_1033;
                Debug.Log(string.Format("技能【急速】 攻速加成==>{0}", skillEffect_1033));
                heroBattleData.UpdateLevelRoleData();
                heroBattleData.UpdateBattleRoleData(true);
                UpdateShowAll();
            });
        }
    }

    private void SkillHit_1034()
    {
        skillDamage_1034 = battleHeroSkillData_1034.configSkill.effect[2] * battleHeroSkillData_1034.configSkillLv.skillEffectRate;
        skillDamage_1034 = Math.Abs(skillDamage_1034);
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1034, battleHeroSkillData_1034.skill_ID);
        Debug.Log(string.Format("技能【{0}】 伤害=>{1}", battleHeroSkillData_1034.configSkill.skillName, skillDamage_1034));

        // The status length is status[1] scaled by the level's time rate: 3 at rate 1.5 gives 4.5.
        // AddStatus receives the raw array and the rate.
        skillStatusTime_1034 = battleHeroSkillData_1034.configSkill.status[1] * battleHeroSkillData_1034.configSkillLv.statusTimeRate;
        currentTarget.AddStatus(battleHeroSkillData_1034.configSkill.status, battleHeroSkillData_1034.configSkillLv.statusTimeRate);
    }

    public override void StopBattleSkill()
    {
        base.StopBattleSkill();
        if (timerAction_1034 != null)
        {
            if(skillStyle_1034 != null)
            {
                skillStyle_1034.gameObject.SetActive(false);
            }
            timerAction_1034.Cancel();
        }
        timerAction_1034 = null;
        if (timerAction_1033 != null)
        {
            timerAction_1033.Cancel();
            Debug.Log("技能 属性加成");
        }
        timerAction_1033 = null;
    }

    protected override void OnHitTargetEnd(BattleActorMonster currentTarget, BeHurtInfo hitResult)
    {
        base.OnHitTargetEnd(currentTarget, hitResult);
        UseSkillEffect_1031();
    }

    //伤害 暗蚀 攻击时触发,该技能有时间限制
    private void UseSkillEffect_1031()
    {
        if (battleHeroSkillData_1031.skill_Lv <= 0) return;
        double skillEffect_1031 = battleHeroSkillData_1031.configSkill.effect[2] * battleHeroSkillData_1031.configSkillLv.skillEffectRate;

        int key = (int)battleHeroSkillData_1031.configSkill.effect[0];
        // A new DebuffData is built for each hit, and that same instance is handed to RemoveDebuff
        // when its timer ends.
        DebuffData debuffData = new DebuffData();
        debuffData.debuffValue = skillEffect_1031;
        debuffData.type = key;
        debuffData.valueOrRate = battleHeroSkillData_1031.configSkill.effect[1];
        currentTarget.AddDebuff(debuffData);
        float duration = battleHeroSkillData_1031.configSkill.time;
        // A configured time of zero or less becomes 0.01 seconds, so the removal is still
        // scheduled and runs almost at once.
        if (duration <= 0)
        {
            duration = 0.01f;
        }
        XTimer.In(duration, 1, (x) =>
        {
            // The removal is skipped when currentTarget or its enemyData is null by the time the
            // timer fires.
            if (currentTarget != null && currentTarget.enemyData != null)
            {
                currentTarget.RemoveDebuff(debuffData);
            }
        });
        Debug.Log(string.Format("技能【{0}】 效果=>{1}", battleHeroSkillData_1031.configSkill.skillName, skillEffect_1031));
    }
}
