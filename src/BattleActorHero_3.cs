/*
 * Gives a hero a repeating projectile attack (1022) and a chance-based strike on normal hits
 * (1023) that is worth a share of the target's maximum HP. BeginNewBattle replaces any running
 * 1022 timer with a new one, and StopBattleSkill cancels and clears it. Both skills deal damage
 * through the current target's BeHurtSkillDamage after a visual delay.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BattleActorHero_3 : BattleActorHero
{
    public XTimer.TimerAction timerAction_1022 { get; private set; }

    private BattleSkillData battleHeroSkillData_1022;
    private BattleSkillData battleHeroSkillData_1023;

    private double skillDamage_1022;
    private double skillEffect_1023;
    private double skillDamage_1023;

    protected override void LoadHeroSkills()
    {
        base.LoadHeroSkills();
        battleHeroSkillData_1022 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1022);
        battleHeroSkillData_1023 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1023);
    }

    protected override void BeginNewBattle()
    {
        if (battleHeroSkillData_1022 != null && battleHeroSkillData_1022.skill_Lv > 0)
        {
            if (timerAction_1022 != null)
            {
                timerAction_1022.Cancel();
            }

            // A running 1022 timer is cancelled first, so a second BeginNewBattle does not leave
            // two of them active. The count passed here is ushort.MaxValue, which is 65535.
            timerAction_1022 = XTimer.In(2, ushort.MaxValue, (x) =>
            {
                // A tick does nothing while the hero or the target is dead, but the timer itself
                // is not cancelled here.
                if (!heroBattleData.isDie && !currentTarget.enemyData.isDie)
                {
                    PlaySkillAudio(battleHeroSkillData_1022.skill_ID);
                    var skillStyle_1022 = GetSkillEffect("1022");
                    skillStyle_1022.transform.position = transform.position;
                    skillStyle_1022.gameObject.SetActive(true);

                    var tweenerCore1 = skillStyle_1022.transform.DOMove(currentTarget.transform.position, 0.5f);
                    tweenerCore1.OnComplete(() =>
                    {
                        SkillHit_1022();
                        skillStyle_1022.gameObject.SetActive(false);
                    });
                }
            });
        }
    }

    private void SkillHit_1022()
    {
        skillDamage_1022 = battleHeroSkillData_1022.configSkill.effect[2] * battleHeroSkillData_1022.configSkillLv.skillEffectRate;
        skillDamage_1022 = Math.Abs(skillDamage_1022);
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1022, battleHeroSkillData_1022.skill_ID);
        Debug.Log(string.Format("技能打击【{0}】 伤害=>{1}", battleHeroSkillData_1022.configSkill.skillName, skillDamage_1022));
    }

    //盾击技能- 彼岸水人
    protected override void OnHitTargetEnd(BattleActorMonster currentTarget, BeHurtInfo hitResult)
    {
        base.OnHitTargetEnd(currentTarget, hitResult);

        // Random.value lies in [0, 1], so the strike fires on about one normal hit in five, and
        // only while both sides are alive.
        if (battleHeroSkillData_1023.skill_Lv > 0 && UnityEngine.Random.value < 0.2f && !heroBattleData.isDie && !currentTarget.enemyData.isDie)
        {
            var skillStyle_1023 = GetSkillEffect("1023");
            skillStyle_1023.transform.position = currentTarget.transform.position;
            skillStyle_1023.gameObject.SetActive(true);

            XTimer.In(0.2F, 1, (x) =>
            {
                SkillHit_1023();
                skillStyle_1023.gameObject.SetActive(false);
            });
        }
    }

    private void SkillHit_1023()
    {
        skillEffect_1023 = battleHeroSkillData_1023.configSkill.effect[2] * battleHeroSkillData_1023.configSkillLv.skillEffectRate;
        skillEffect_1023 = Math.Abs(skillEffect_1023);

        // The damage scales with the target's HPMax: HPMax 5000 with an effect of 0.04 gives 200,
        // which is then rounded to two decimals.
        skillDamage_1023 = currentTarget.enemyData.lastEnemyData.HPMax * skillEffect_1023;
        skillDamage_1023 = Math.Round(skillDamage_1023, 2);
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1023, battleHeroSkillData_1023.skill_ID);
    }

    public override void StopBattleSkill()
    {
        base.StopBattleSkill();
        if (timerAction_1022 != null)
        {
            timerAction_1022.Cancel();
        }
        // The field is cleared outside the null check, so the next BeginNewBattle finds no old
        // timer to cancel.
        timerAction_1022 = null;
    }
}
