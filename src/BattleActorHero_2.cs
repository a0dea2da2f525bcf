/*
 * Gives one hero three skills from the hero skill table: a delayed opening buff (1011), a
 * projectile fired back each time the hero is hurt (1012), and a finishing projectile (1013)
 * launched after a normal hit leaves the target below a health fraction. BeginNewBattle arms the
 * 1013 use count and schedules 1011. StopBattleSkill cancels the 1011 timer while it is still
 * held. Both projectiles move an effect from the hero to the target with DOTween, and damage is
 * applied only when that move completes.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BattleActorHero_2 : BattleActorHero
{
    public XTimer.TimerAction timerAction_1002 { get; private set; }

    private BattleSkillData battleHeroSkillData_1011;
    private BattleSkillData battleHeroSkillData_1012;
    private BattleSkillData battleHeroSkillData_1013;

    private double skillEffect_1011;
    private double skillDamage_1013;
    private double skillDamage_1012;
    /// <summary>
    /// Uses left for skill 1013. BeginNewBattle sets it to 1 when the skill is learned, and each
    /// trigger in OnHitTargetEnd takes one away, so the blade stops firing until the count is set
    /// again.
    /// </summary>
    public byte skillCanUseCount_1013;

    protected override void LoadHeroSkills()
    {
        base.LoadHeroSkills();
        battleHeroSkillData_1011 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1011);
        battleHeroSkillData_1012 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1012);
        battleHeroSkillData_1013 = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(1013);
    }

    protected override void BeginNewBattle()
    {
        if (battleHeroSkillData_1013.skill_Lv > 0)
        {
            skillCanUseCount_1013 = 1;
        }

        if (battleHeroSkillData_1011.skill_Lv > 0)
        {
            UseSkill_1011();
        }
    }

    //开场被动技能 咆哮
    XTimer.TimerAction timerAction_1011;
    private void UseSkill_1011()
    {
        timerAction_1011 = XTimer.In(2, 1, (x) =>
        {
            ShowPassiveSkillStyle("1011");
            // The buff is the configured base scaled by the level rate: effect[2] 40 with
            // skillEffectRate 1.5 adds 60. An effect[1] of 1 picks the flat role data and any
            // other value picks the ratio data; effect[0] is the attribute key.
            skillEffect_1011 = battleHeroSkillData_1011.configSkill.effect[2] * battleHeroSkillData_1011.configSkillLv.skillEffectRate;
            BaseRoleData baseRoleData = battleHeroSkillData_1011.configSkill.effect[1] == 1 ? heroBattleData.battleGetRoleData :
                heroBattleData.battleGetRoleDataRatio;
            int key = (int)battleHeroSkillData_1011.configSkill.effect[0];
            baseRoleData[key] += skillEffect_1011;
            Debug.Log(string.Format("技能【咆哮】 防御加成==>{0}", skillEffect_1011));
            // The level and battle role data are recomputed after the raw value changes, so the
            // new stat reaches the values that UpdateShowAll refreshes.
            heroBattleData.UpdateLevelRoleData();
            heroBattleData.UpdateBattleRoleData(true);
            UpdateShowAll();
        });
    }

    public override void StopBattleSkill()
    {
        base.StopBattleSkill();

        if (timerAction_1011 != null)
        {
            Debug.Log("移除技能属性加成");
            timerAction_1011.Cancel();
            timerAction_1011 = null;
        }
    }

    internal override BeHurtInfo BeHurt(LevelEnemyData enemyData)
    {
        // The counterattack is launched before the base class handles the incoming hit, so the
        // base result cannot stop it.
        UseBeHurtSkill();
        return base.BeHurt(enemyData);
    }

    internal override void BeHurtSkillDamage(LevelEnemyData enemyData, double skillDamage, bool isCanCrit = true, int skill_ID = 0)
    {
        base.BeHurtSkillDamage(enemyData, skillDamage, isCanCrit, skill_ID);
    }

    protected override void OnHitTargetEnd(BattleActorMonster currentTarget, BeHurtInfo hitResult)
    {
        base.OnHitTargetEnd(currentTarget, hitResult);

        // Triggers only while a use remains, the target survived this hit and its HP is under
        // HPMax times condition[2]. For example, HPMax 2000 with condition[2] 0.25 needs HP below
        // 500.
        if (skillCanUseCount_1013 > 0 && !currentTarget.enemyData.isDie &&
          currentTarget.enemyData.lastEnemyData.HP < currentTarget.enemyData.lastEnemyData.HPMax * battleHeroSkillData_1013.configSkill.condition[2])
        {
            skillCanUseCount_1013--;
            Debug.Log("【淘汰之刃】");

            var skillStyle_1013 = GetSkillEffect("1013");
            skillStyle_1013.transform.position = transform.position;
            skillStyle_1013.gameObject.SetActive(true);

            // DOMove heads for where the target stands now and takes 0.5 seconds. The damage lands
            // in OnComplete, and SkillHit_1013 hits the actor's currentTarget member at that
            // moment, not this method's parameter.
            var tweenerCore = skillStyle_1013.transform.DOMove(currentTarget.transform.position, 0.5f);
            tweenerCore.OnComplete(() =>
            {
                SkillHit_1013();
                skillStyle_1013.gameObject.SetActive(false);
            });
        }
    }

    private void SkillHit_1013()
    {
        skillDamage_1013 = battleHeroSkillData_1013.configSkill.effect[2] * battleHeroSkillData_1013.configSkillLv.skillEffectRate;
        // Math.Abs keeps the damage positive whatever sign the table uses: effect[2] -80 with rate
        // 1.5 gives -120, which is sent as 120.
        skillDamage_1013 = Math.Abs(skillDamage_1013);
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1013, battleHeroSkillData_1013.skill_ID);
        Debug.Log(string.Format("释放技能【{0}】 伤害=>{1}", battleHeroSkillData_1013.configSkill.skillName, skillDamage_1013));
    }

    //受击技能 技能打击
    private void UseBeHurtSkill()
    {
        // Runs only when 1012 is learned and the target is alive. The damage waits until the 0.5
        // second move has finished.
        if (battleHeroSkillData_1012.skill_Lv > 0 && !currentTarget.enemyData.isDie)
        {
            var skillStyle_1012 = GetSkillEffect("1012");
            skillStyle_1012.transform.position = transform.position;
            skillStyle_1012.gameObject.SetActive(true);

            var tweenerCore = skillStyle_1012.transform.DOMove(currentTarget.transform.position, 0.5f);
            tweenerCore.OnComplete(() =>
            {
                SkillHit_1012();
                skillStyle_1012.gameObject.SetActive(false);
            });
        }
    }

    private void SkillHit_1012()
    {
        skillDamage_1012 = battleHeroSkillData_1012.configSkill.effect[2] * battleHeroSkillData_1012.configSkillLv.skillEffectRate;
        skillDamage_1012 = Math.Abs(skillDamage_1012);
        currentTarget.BeHurtSkillDamage(heroBattleData, skillDamage_1012, battleHeroSkillData_1012.skill_ID);

        Debug.Log(string.Format("技能打击【{0}】 伤害=>{1}", battleHeroSkillData_1012.configSkill.skillName, skillDamage_1012));
    }
}
