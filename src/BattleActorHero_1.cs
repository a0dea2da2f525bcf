/*
 * Adds a periodic skill 1002 to the base hero. LoadHeroSkills caches skill 1002's data, and
 * BeginNewBattle, run from SetTarget, restarts a repeating timer on the skill's interval. Each
 * tick, when skills are allowed and both sides are alive, it plays the attack sound, shows the
 * effect on the monster and, 0.2 s later, hits through SkillHit_1002 and hides the effect.
 * OnDisable and StopBattleSkill cancel the timer.
 */
using System;
using UnityEngine;

public class BattleActorHero_1 : BattleActorHero
{
    /// <summary>
    /// BeginNewBattle ignores the skill when this is null or the skill level is 0.
    /// </summary>
    private BattleSkillData battleHeroSkillData_1002;
    private double skillDamage_1002;
    private float skillStatusTime_1002; 

    public XTimer.TimerAction timerAction_1002 { get; private set; }
    private GameObject skillStyle_1002;

    protected override void LoadHeroSkills()
    {
        base.LoadHeroSkills();

        battleHeroSkillData_1002 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1002);
    }
    private void OnDisable()//当失活或被消灭时
    {
        //技能1002
        if (timerAction_1002 != null)
            timerAction_1002.Cancel();
    }

    protected override void BeginNewBattle()//新的战斗开始时设定技能
    {
        //技能1002
        if (battleHeroSkillData_1002 != null && battleHeroSkillData_1002.skill_Lv > 0)//只响应存在的技能
        {
            // Cancelling the previous timer leaves only one 1002 timer running per target.
            if (timerAction_1002 != null)
                timerAction_1002.Cancel();

            float interval = battleHeroSkillData_1002.configSkill.interval;
            
            timerAction_1002 = XTimer.In(interval, ushort.MaxValue, x =>
            {
                if (!IsCanUseSkill())
                    return;
                if (!heroBattleData.isDie && !currentTarget.enemyData.isDie)
                {
					PlayAttackAudio();
                    skillStyle_1002 = GetSkillEffect("1002");
                    skillStyle_1002.transform.position = currentTarget.transform.position;
                    skillStyle_1002.gameObject.SetActive(true);
                    //攻击动画时间
                    XTimer.In(0.2f, 1, a =>
                    {
                        SkillHit_1002();
                        skillStyle_1002.gameObject.SetActive(false);
                    });
                }
            });
        }
    }

    private void SkillHit_1002()
    {
        //计算伤害Monster 每隔interval 自动扣除 hp 
        skillDamage_1002 = battleHeroSkillData_1002.configSkill.effect[2] * battleHeroSkillData_1002.configSkillLv.skillEffectRate;
        // Math.Abs makes the damage positive whatever the sign of the configured value; -40 at
        // rate 1.5 deals 60.
        skillDamage_1002 = Math.Abs(skillDamage_1002);

        //技能1002 攻击
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1002, battleHeroSkillData_1002.skill_ID, true);
        Debug.Log(string.Format("释放技能【{0}】 伤害=>{1}", battleHeroSkillData_1002.configSkill.skillName, skillDamage_1002));

        // status[1] × statusTimeRate gives the stun time; 2 at rate 1.5 is 3. The indexing
        // requires skill 1002 to have a status array.
        skillStatusTime_1002 = battleHeroSkillData_1002.configSkill.status[1] * battleHeroSkillData_1002.configSkillLv.statusTimeRate;//异常状态时间
        currentTarget.AddStatus(battleHeroSkillData_1002.configSkill.status, battleHeroSkillData_1002.configSkillLv.statusTimeRate);
    }

    /// <summary>停止战斗</summary>
    public override void StopBattleSkill()
    {
        base.StopBattleSkill();

        //卸载角色计时器
        if (timerAction_1002 != null)
            timerAction_1002.Cancel();
        // Clearing the reference lets the next BeginNewBattle start fresh without another Cancel.
        timerAction_1002 = null;
    }
}
