/*
 * Gives a hero one repeating skill (1042). BeginNewBattle replaces any running timer with one that
 * works on the configured interval while the hero and the target are alive. Each tick plays the
 * skill audio and shows the effect at the hero; 0.65 seconds later it deals damage and applies a
 * status to the current target. StopBattleSkill cancels and clears the timer.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BattleActorHero_5 : BattleActorHero
{
    public XTimer.TimerAction timerAction_1042 { get; private set; }

    private BattleSkillData battleHeroSkillData_1042;

    private double skillDamage_1042;
    private float skillStatusTime_1042;

    protected override void LoadHeroSkills()
    {
        base.LoadHeroSkills();
        battleHeroSkillData_1042 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1042);
    }

    protected override void BeginNewBattle()
    {
        if (battleHeroSkillData_1042 != null && battleHeroSkillData_1042.skill_Lv > 0)
        {
            // The old timer is cancelled first, so a repeated BeginNewBattle does not leave two
            // timers running.
            if (timerAction_1042 != null)
            {
                timerAction_1042.Cancel();
            }

            float intervalTime = battleHeroSkillData_1042.configSkill.interval;
            // The count passed is ushort.MaxValue, which is 65535.
            timerAction_1042 = XTimer.In(intervalTime, ushort.MaxValue, (x) =>
            {
                if (!heroBattleData.isDie && !currentTarget.enemyData.isDie)
                {
                    PlaySkillAudio(battleHeroSkillData_1042.skill_ID);
                    var skillStyle_1042 = GetSkillEffect("1042");
                    skillStyle_1042.transform.position = transform.position;
                    skillStyle_1042.gameObject.SetActive(true);

                    XTimer.In(0.65f, 1, (a) =>
                    {
                        SkillHit_1042();
                        skillStyle_1042.gameObject.SetActive(false);
                    });
                }
            });
        }
    }

    private void SkillHit_1042()
    {
        skillDamage_1042 = battleHeroSkillData_1042.configSkill.effect[2] * battleHeroSkillData_1042.configSkillLv.skillEffectRate;
        // Math.Abs makes the sign of the table value irrelevant: effect[2] -30 at rate 2 deals 60.
        skillDamage_1042 = Math.Abs(skillDamage_1042);

        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1042, battleHeroSkillData_1042.skill_ID);

        // The status time is status[1] times statusTimeRate, so 2 at 1.5 gives 3. AddStatus gets
        // the raw array and the rate.
        skillStatusTime_1042 = battleHeroSkillData_1042.configSkill.status[1] * battleHeroSkillData_1042.configSkillLv.statusTimeRate;
        currentTarget.AddStatus(battleHeroSkillData_1042.configSkill.status, battleHeroSkillData_1042.configSkillLv.statusTimeRate);

        Debug.Log(string.Format("释放技能【{0}】 伤害=>{1}", battleHeroSkillData_1042.configSkill.skillName, skillDamage_1042));
    }

    public override void StopBattleSkill()
    {
        base.StopBattleSkill();
        if (timerAction_1042 != null)
        {
            timerAction_1042.Cancel();
        }
        timerAction_1042 = null;
    }
}
