/*
 * Runs the hero side of a battle against one monster at a time. SetData wires the hero's data,
 * builds the portrait, loads skills and starts opening skills; SetTarget then hooks the monster
 * and starts per-battle skill timers; UpdateLogic is ticked to make normal attacks. Skills are
 * dispatched by condition id: 1 opening, 2 new layer, 4 revive, 101 timed, 102/103 HP thresholds,
 * 104 hit given or taken, 105/106 dodge and crit. Stat changes are written into heroBattleData's
 * level or battle buckets, then UpdateLevelRoleData/UpdateBattleRoleData rebuild
 * battleLastRoleData and UpdateShowAll redraws. Skill paths read currentTarget directly, so they
 * rely on SetTarget having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>英雄战斗角色</summary>
public class BattleActorHero : BattleActor
{
    /// <summary>
    /// PlayAttackAudio looks up BattleDataManager.Instance.currentHeroID here; the indexer throws
    /// KeyNotFoundException for an id with no entry, so each playable hero id needs a sound name.
    /// </summary>
    private readonly Dictionary<int, string> heroAttackAudioName = new Dictionary<int, string>
    {
        {1, "yongShiGongJi"},{2, "fuWangGongJi"},{3, "ciKeGongJi"},{4, "gongJianGongJi"},{5, "kuLouWangGongJi"},
    };

    /// <summary>
    /// Set by SetTarget, which also subscribes to the monster's hurt callback; UpdateLogic skips
    /// attacking while it is null.
    /// </summary>
    protected BattleActorMonster currentTarget;

    public HeroBattleData heroBattleData { get; private set; }
    /// <summary>
    /// Copy of the hero's inborn skill ids; the 101, 102/103, 104 and 105/106 dispatchers skip any
    /// skill in this list, while the condition 1, 2 and 4 paths do not filter by it.
    /// </summary>
    internal List<int> heroSkillIds { get; private set; }

    /// <summary>获取当前血量，供计算伤害时使用</summary>
    internal override double getHp
    {
        get
        {
            // Before SetData assigns heroBattleData both getters report 1, so an HP ratio reads
            // 1/1 rather than dividing by zero.
            if (heroBattleData != null)
                return heroBattleData.battleLastRoleData.HP;
            return 1;
        }
    }
    internal override double getHpMax
    {
        get
        {
            if (heroBattleData != null)
                return heroBattleData.battleLastRoleData.HPMax;
            return 1;

        }
    }

    /// <summary>
    /// Deactivating the actor cancels its timers and wipes battle-only bonuses through
    /// StopBattleSkill.
    /// </summary>
    private void OnDisable() { StopBattleSkill(); }

    /// <summary>设置角色数据并初始化数据</summary>
    internal void SetData(HeroBattleData heroBattleData)
    {
        // The mini stat panel is looked up from the sibling "heroMiniParam" only on the first call
        // and reused afterwards.
        if (miniParam == null)
            miniParam = transform.parent.Find("heroMiniParam").GetComponent<BattleMiniParam>();

        this.heroBattleData = heroBattleData;
        // Assignment rather than += replaces any earlier handler, so calling SetData again does
        // not stack callbacks.
        heroBattleData.actionBeHurtInfo = On_actionBeHurtInfo;

        //技能
        BattleSkillDatas.CreateNewData();
        // LoadHeroSkills registers into BattleSkillDatas.InstHeroSkill just after CreateNewData;
        // UseBeginSkills only starts a coroutine that waits 1.5 s, so the skills are in place
        // before it reads them.
        CreateActorPortrait();
        LoadHeroSkills();
        UseBeginSkills();

        //计算英雄数据
        heroBattleData.UpdateLevelRoleData();
        // Level stats are rebuilt first because the battle stats computed next are built on top of
        // them.
        heroBattleData.UpdateBattleRoleData(false);

        //更新状态显示
        UpdateShowAll(heroBattleData.battleLastRoleData);

        //添加状态显示
        heroBattleData.roleStatusDatas.onAddStatus = OnAddStatus;
    }

    private void OnAddStatus(RoleStatusData statusData)
    {
        StartShowStatus(statusData);
    }

    /// <summary>使用开场技能</summary>
    protected virtual void UseBeginSkills()
    {
        // The coroutine belongs to this MonoBehaviour, so deactivating the object stops any
        // opening skills still pending.
        StartCoroutine(IE_UseBeginSkills());
    }

    /// <summary>
    /// Removes the previous portrait child, loads the prefab
    /// "Battle/BattleHero/BattleHero_&lt;id&gt;" from Resources (hero 3 loads BattleHero_3), scales
    /// it to 0.7, hides actorImg's own image, and caches the portrait image and attack effect nodes
    /// used by the attack code.
    /// </summary>
    protected override void CreateActorPortrait()
    {
        // Only the first child is removed, and Destroy takes effect at the end of the frame, so
        // the old child still exists during the rest of this call.
        if (actorImg.transform.childCount > 0)
            Destroy(actorImg.transform.GetChild(0).gameObject);

        stringBuilder.Clear();
        stringBuilder.Append("Battle/BattleHero/BattleHero_").Append(BattleDataManager.Instance.currentHeroID);

        // Resources.Load yields null for a missing path, which makes Instantiate fail, so each
        // hero id needs a matching prefab.
        GameObject go = Instantiate(Resources.Load<GameObject>(stringBuilder.ToString()));
        actorImg.enabled = false;
        go.transform.SetParent(actorImg.transform, false);
        go.transform.localScale = Vector3.one * 0.7f;
        go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        imgPortrait = go.transform.Find("imgPortrait").GetComponent<Image>();

        //特效
        atkEffect = go.transform.Find("attackEffs/atkEffect");
        // The effect is kept inactive as the template that attackEffPool clones from.
        atkEffect.gameObject.SetActive(false);

        attackEffsParent = go.transform.Find("attackEffs");

        attackEffPool = new GObjPool<RectTransform>(atkEffect.gameObject);

        // The portrait sprite is read when the one-shot 0.2 s timer fires, not at this line.
        XTimer.In(0.2f, 1, t => { Messenger.Broadcast("Battle_SetHeroIcon", imgPortrait.sprite); });
    }

    /// <summary>
    /// Waits 1 s plus 0.5 s, then applies each learned condition-1 skill with a 0.5 s gap,
    /// recalculating stats and UI after each; with three learned skills they land at 1.5 s, 2.0 s
    /// and 2.5 s.
    /// </summary>
    IEnumerator IE_UseBeginSkills()
    {
        WaitForSeconds wfs1 = new WaitForSeconds(1f);
        WaitForSeconds wfs05 = new WaitForSeconds(0.5f);
        yield return wfs1;
        yield return wfs05;

        List<BattleSkillData> battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(1);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (BattleSkillData item in battleSkillDatas)
            {
                // Level 0 means not learned; such skills are skipped without adding a wait.
                if (item.skill_Lv > 0)
                {
                    UseSkill(item);
                    //技能动效
                    ShowPassiveSkillStyle(item.skill_ID.ToString());

                    //重新计算属性
                    heroBattleData.UpdateLevelRoleData();
                    heroBattleData.UpdateBattleRoleData(false);
                    UpdateShowAll();

                    yield return wfs05;
                }
            }
        }
        yield return null;
    }

    /// <summary>使用技能</summary>
    private void UseSkill(BattleSkillData item)
    {
        // Only self-targeted buffs (condition[0] below 100, target 0) do anything. The effect
        // array is read as [0] attribute index, [1] 0 for the ratio bucket or otherwise the flat
        // bucket, and [2] base value times skillEffectRate; effect {5,1,20} at rate 1.5 adds 30 to
        // levelGetRoleData[5]. Stats are not recomputed here; the caller does it.
        if (item.skill_Lv <= 0)
            return;
        if (item.configSkill.condition[0] < 100 && item.configSkill.target == 0)//增益技能
        {
            BaseRoleData roleData = item.configSkill.effect[1] == 0 ? heroBattleData.levelGetRoleDataRatio : heroBattleData.levelGetRoleData;//获取基数 0比率 1数量
            int valueType = (int)item.configSkill.effect[0];//参数类型
            float value = item.configSkill.effect[2] * (item.configSkillLv.skillEffectRate);//参数值
            roleData[valueType] += value;
            Debug.Log("使用了技能" + item.configSkill.skillName);
        }
    }

    /// <summary>添加异常状态</summary>
    public override void AddStatus(float[] status, float rate = 1)
    {
        // Invincibility and SkillImmune block every status type here, not only harmful ones.
        if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.Invincibility))//无敌状态
            return;
        if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.SkillImmune))//技能免疫
            return;
        // status[0] is the status type and status[1] the base duration, scaled by rate; {Stuned,
        // 2} at rate 1.5 gives 3. Null or shorter arrays are ignored, so callers may pass a
        // skill's status unchecked.
        if (status != null && status.Length >= 2)
        {
            RoleStatusType rst = (RoleStatusType)status[0];
            heroBattleData.roleStatusDatas.AddStatus(rst, status[1] * rate);
        }
    }

    /// <summary>进入新的一层，使用每一层【属性】提升技能</summary>
    public virtual void OnEnterNewLayer_UseAttributePromotionLevelSkill()
    {
        // Condition 2 bonuses go into the level buckets, so StopBattleSkill does not wipe them.
        UseSkillsByConditionId(2, "【每上一层提升属性】");
    }

    /// <summary>根据技能ID使用技能</summary>
    public void UseSkillsByConditionId(int conditionId, string strLogTitle = "【技能】")
    {
        // OrderByDescending is a stable sort, so skills with the same effect[0] keep the order the
        // skill store returned.
        var battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(conditionId);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            //按参数类型从大到小排序（因为有复活）
            battleSkillDatas = battleSkillDatas.OrderByDescending(item => item.configSkill.effect[0]).ToList();
            foreach (BattleSkillData battleSkillData in battleSkillDatas){
                if (battleSkillData.skill_Lv > 0){
                    BaseRoleData roleData = battleSkillData.configSkill.effect[1] == 0 ? //计算基数
                        heroBattleData.levelGetRoleDataRatio : heroBattleData.levelGetRoleData;
                    int valueType = (int)battleSkillData.configSkill.effect[0];//参数类型
                    float value = battleSkillData.configSkill.effect[2] * (battleSkillData.configSkillLv.skillEffectRate);//参数值

                    // Revive and HP do not touch the stat buckets. Revive goes to AddRevive, and
                    // HP heals immediately through AddHp; with effect[1] = 0, value 0.1 and HPMax
                    // 2000 it heals 200.
                    if (valueType == (int)AttributeType.Revive)//复活 单独处理
                    {
                        heroBattleData.AddRevive(value);
                    }
                    else if (valueType == (int)AttributeType.HP)//加血 单独处理
                    {
                        double hp = (battleSkillData.configSkill.effect[1] == 0 ? value * heroBattleData.battleLastRoleData.HPMax : value);//是否比率加成
                        AddHp(hp);
                    }
                    else
                    {
                        roleData[valueType] += value;
                    }
                    Debug.Log(string.Format("{0}【{1}=>{2}】=>{3}", strLogTitle, battleSkillData.skill_ID, battleSkillData.configSkill.skillName, value));
                }
            }
            // The recalculation and redraw run once after the loop, and only when some skill has
            // this condition id.
            heroBattleData.UpdateLevelRoleData();//重新计算 Lv角色数值
            heroBattleData.UpdateBattleRoleData(true);//更新 战斗角色数值
            UpdateShowAll();//更新属性窗口ui显示
        }
    }

    /// <summary>添加血量(deltaValue加血x 减血-x)</summary>
    public override void AddHp(double hpChangeValue, bool isShowText = true)
    {
        // Once the hero is dead, this path ignores both healing and damage; after the add, ClampHp
        // bounds HP.
        if (heroBattleData.isDie)
            return;
        //血量判断
        heroBattleData.battleLastRoleData.HP += hpChangeValue;
        heroBattleData.battleLastRoleData.ClampHp();
        UpdateShowHp();

        // Only gains of at least 0.1 show a floating number (style 2); losses and tiny heals show
        // nothing here.
        if (isShowText && hpChangeValue >= 0.1f)
            Messenger.Broadcast("ShowNumberText", textHpValue.transform.position, hpChangeValue, 2);//加血显示

        //血量技能
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0);//[血量少于上限比例才发动]
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0, 103);//[血量多余上限比例才发动]
    }

    /// <summary>
    /// index is the 1-based position of each inborn skill and selects its level from
    /// PlayerData.GetSkillLv; the second inborn skill asks for index 2. A skill that fails to load
    /// shows a red prompt, and the loop goes on with the rest.
    /// </summary>
    protected virtual void LoadHeroSkills()
    {
        //添加技能
        var inbornSkills = heroBattleData.heroLobbyData.heroLvData.heroConfigData.inbornSkills;
        heroSkillIds = new List<int>(inbornSkills);
        int index = 0;
        foreach (int item in inbornSkills)
        {
            index++;
            var skillLv = PlayerData.GetSkillLv(heroBattleData.heroLobbyData.heroLvData, index);
            var skillItem = BattleSkillDatas.InstHeroSkill.AddLevelsSkill(item, skillLv, false);
            if (skillItem == null)
            {
                AssetManager.Instance.Open<UIPrompt>(string.Format("<color=red>加载英雄技能=>【{0} 失败</color>", item));
            }
            else
                Debug.Log(string.Format("英雄技能=>【{0}】:Lv{1}", skillItem.skillName, skillLv));
        }
    }

    /// <summary>
    /// Also redraws the mini panel whenever SetData found one.
    /// </summary>
    protected override void UpdateShowAll(BaseRoleData roleData)
    {
        base.UpdateShowAll(roleData);
        if (miniParam != null)
            miniParam.UpdateShow(roleData);
    }

    /// <summary>
    /// From the hero's side, a dodge fires 105 with conditionTarget 0 and a crit taken fires 106
    /// with conditionTarget 1. OnAttackTargetBeHurt uses the mirror values: the enemy dodging is
    /// 105/1 and the hero critting is 106/0. Damage shows as a negative number, styled 1 for a crit
    /// and 0 otherwise.
    /// </summary>
    private void On_actionBeHurtInfo(BeHurtInfo info)
    {
        if (!info.isDodge)
            Messenger.Broadcast("ShowNumberText", textHpValue.transform.position, -info.lastDamage, info.isCrit ? 1 : 0);
        //闪避
        if (info.isDodge)
        {
            ShowStatusName(StatusNames.dodge);
            UseSkills_105Or106(0);
        }
        //暴击
        if (info.isCrit)
            UseSkills_105Or106(1, 106);
    }

    internal override void UpdateShowHp()
    {
        var roleData = heroBattleData.battleLastRoleData;
        // Negative HP is drawn as 0 so the bar never goes below empty.
        UpdateShowHp(roleData.HP >= 0 ? roleData.HP : 0, roleData.HPMax);
    }
    internal override void UpdateLogic(float deltaTime)
    {
        // The data update runs on every tick, even while stunned or without a target.
        heroBattleData.Update(deltaTime);//每0.02秒更新一次玩家信息，算回血回蓝

        //攻击
        if (heroBattleData.battleLastRoleData.attackTime.isCanAtk)
        {
            // Returning before Reset keeps the attack ready, so it fires on the first tick the
            // stun ends and a target is set.
            if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.Stuned))
                return;

            if (currentTarget == null)
                return;
            //英雄攻击动画
            PlayAttackAudio();
            // The damage callback runs after the 0.2 s effect and reads currentTarget at that
            // moment, not when the swing started.
            AttackEff(currentTarget.transform.position, () =>
            {
                //伤害计算
                BeHurtInfo hitResult = currentTarget.BeHurt(heroBattleData);

                //经由普通攻击触发的晕眩判定
                if (!hitResult.isDodge && heroBattleData.battleLastRoleData.IsHitStun())
                {
                    // The stun roll is made only for hits the monster did not dodge, and it is
                    // applied with rate 1, so the configured time is not scaled.
                    Debug.Log("触发普攻击晕！");
                    float hitStunTime = (float)heroBattleData.battleLastRoleData.hitStunTime / 1000.0f;
                    // hitStunTime is converted from milliseconds to seconds.
                    currentTarget.AddStatus(new float[] { (float)RoleStatusType.Stuned, hitStunTime }, 1);
                }
                // Subclasses get the resolved hit here after any stun has been applied.
                OnHitTargetEnd(currentTarget, hitResult);
            }, 0.2f);
            // The cooldown restarts when the swing starts, not when its damage lands 0.2 s later.
            heroBattleData.battleLastRoleData.attackTime.Reset();
        }
    }

    internal override void PlayAttackAudio()
    {
        MonoSingleton<SoundManager>.Instance.PlaySound(heroAttackAudioName[BattleDataManager.Instance.currentHeroID]);
    }

    /// <summary>
    /// Empty hook that subclasses override to react after each normal hit.
    /// </summary>
    protected virtual void OnHitTargetEnd(BattleActorMonster currentTarget, BeHurtInfo hitResult)
    {
    }

    /// <summary>停止战斗</summary>
    public virtual void StopBattleSkill()
    {
        // Only the battle buckets are cleared. Level bonuses from opening, layer and revive
        // skills, and entries in buffDatas or debuffDatas, stay in place.
        StopAllTimer();
        heroBattleData.battleGetRoleData.ClearData();
        heroBattleData.battleGetRoleDataRatio.ClearData();
        heroBattleData.UpdateBattleRoleData(true);
        UpdateShowAll();
    }

    internal override void UpdateShowAll()
    {
        UpdateShowAll(heroBattleData.battleLastRoleData);
    }

    #region 英雄技能===============================================

    /// <summary>受到普通攻击</summary>
    internal virtual BeHurtInfo BeHurt(LevelEnemyData enemyData)
    {
        // A blocked hit returns a default BeHurtInfo and skips the hurt animation, reflection, 104
        // and HP skills, and the onBeHurtInfoToTarget callback. NoHurt blocks normal attacks only;
        // skill damage checks SkillImmune instead.
        BeHurtInfo hitResult = new BeHurtInfo();
        if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.Invincibility))
        {
            ShowStatusName("无敌");
            return hitResult;
        }
        else if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.NoHurt))
        {
            ShowStatusName("免伤");
            return hitResult;
        }
        BeHurtAnm();
        // heroBattleData works out dodge, crit, damage, reflection and the HP loss; this method
        // only reacts to the result.
        hitResult = heroBattleData.BeHurt(enemyData);

        //荆棘反伤
        if (hitResult.reflectDamage > 0)
            if (!currentTarget.enemyData.isDie)
            {
                // Reflected damage goes back as skill damage, and only while the current monster
                // is alive.
                currentTarget.BeHurtSkillDamage(heroBattleData, hitResult.reflectDamage, 0, false);
            }
        //伤害技能： 受到攻击
        UseSkills_104(1);
        //血量技能判定
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0);
        //血量技能判定 - 血量多余上限比例才发动
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0, 103);

        // This callback runs last, after all skill triggers, and passes isSkill false.
        if (onBeHurtInfoToTarget != null)
            onBeHurtInfoToTarget(hitResult, false);

        return hitResult;
    }

    /// <summary>受到技能伤害</summary>
    internal virtual void BeHurtSkillDamage(LevelEnemyData enemyData, double skillDamage, bool isCanCrit = true, int skill_ID = 0)
    {
        // Unlike a normal hit, skill damage triggers no reflection and no 104 skills, and the
        // callback fires before the HP threshold checks rather than after them.
        if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.Invincibility))
        {
            ShowStatusName("无敌");
            return;
        }
        else if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.SkillImmune))
        {
            ShowStatusName("技能免疫");
            return;
        }
        
        BeHurtAnm();
        BeHurtInfo info = heroBattleData.BeHurtSkillDamage(enemyData, skillDamage, isCanCrit, skill_ID);
        if (onBeHurtInfoToTarget != null)
            onBeHurtInfoToTarget(info, true);
        //血量技能判定
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0);
        //血量技能判定 - 血量多余上限比例才发动
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0, 103);
    }

    /// <summary>攻击目标设置</summary>
    /// <param name="actorMonster"></param>
    internal virtual void SetTarget(BattleActorMonster actorMonster)
    {
        // Order matters: the target is stored and its hurt callback replaced, use counts are
        // reset, the BeginNewBattle hook runs, condition-101 timers start, and then one 102 check
        // runs. No 103 check is made here.
        currentTarget = actorMonster;
        currentTarget.onBeHurtInfoToTarget = OnAttackTargetBeHurt;

        //使用刷新技能使用次数
        UpdateAllSkillUseCount();
        //开始新的战斗
        BeginNewBattle();
        //设置角色技能系循环计时器
        UseBattleSkills_101();
        //血量技能判定
        UseSkills_102Or103(heroBattleData.battleLastRoleData.HP, heroBattleData.battleLastRoleData.HPMax, 0);
    }

    //攻击目标受到伤害后的处理
    void OnAttackTargetBeHurt(BeHurtInfo info, bool isSkill)
    {
        //吸血技能
        if (info.lastDamage > 0)
        {
            // Lifesteal is worked out from the damage dealt and the suckBlood stat, then applied
            // through AddHp, so it also re-runs the hero's HP-threshold skills.
            double hpRestore = heroBattleData.battleLastRoleData.Get_suckBloodValue(info.lastDamage, heroBattleData.battleLastRoleData.suckBlood);
            if (hpRestore > 0)
                AddHp(hpRestore);
        }

        //敌人当前生命
        UseSkills_102Or103(currentTarget.enemyData.lastEnemyData.HP, currentTarget.enemyData.lastEnemyData.HPMax, 1);

        //伤害技能 攻击敌方时
        ConfigManager.Skills.TryGetValue(info.attackType, out Configs.Skill data);
        // Only normal hits trigger 104 with conditionTarget 0, so skill damage does not chain into
        // more 104 skills.
        if (!isSkill)
            UseSkills_104(0);
        //闪避
        if (info.isDodge)
            UseSkills_105Or106(1);
        //暴击
        if (info.isCrit)
            UseSkills_105Or106(0, 106);
    }

    /// <summary>刷新技能使用次数</summary>
    void UpdateAllSkillUseCount()
    {
        // Called on each SetTarget, so once-skills get one use per monster, while other learned
        // skills get int.MaxValue, which is effectively unlimited. Level-0 skills keep their old
        // count.
        foreach (KeyValuePair<int, BattleSkillData> item in BattleSkillDatas.InstHeroSkill.dicSkillIdAndSkillDatas)
            if (item.Value.skill_Lv > 0)
                item.Value.canUseCount = item.Value.configSkill.once == 1 ? 1 : int.MaxValue;
    }

    /// <summary>设置角色技能系循环计时器</summary>
    void UseBattleSkills_101()
    {
        // Self-targeted skills with interval > 0 repeat every interval seconds. Other skills
        // repeat an attack when interval > 0; otherwise they attack once after condition[2]
        // seconds. Inborn skills are skipped.
        var battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(101);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            // The list is refilled on each SetTarget with the timers created below.
            battleSkillTimers.Clear();
            foreach (var item in battleSkillDatas)
            {
                // Inborn skills are left to other code, as in the other dispatchers.
                if (heroSkillIds.Contains(item.skill_ID))
                    continue;

                if (item.configSkill.target == 0)
                {
                    if (item.configSkill.interval > 0)
                    {
                        // ushort.MaxValue is the repeat count, so an interval of 5 s allows up to
                        // 65535 ticks.
                        var timer = XTimer.In(item.configSkill.interval, ushort.MaxValue, x =>
                        {
                            // Ticks keep coming while stunned, silenced, dead or after the battle
                            // ends; they just do nothing.
                            if (!IsCanUseSkill())
                                return;
                            if (item.changeParamType == (int)AttributeType.HP)
                            {
                                // With isEffectRate the value is a fraction of max HP, so 0.05
                                // with HPMax 2000 heals 100 each tick.
                                double hp = (item.isEffectRate ? item.skillEffectLastValue * heroBattleData.battleLastRoleData.HPMax : item.skillEffectLastValue);
                                AddHp(hp);
                                if (item.configSkill.status != null)//异常状态
                                    AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                            }
                            else//不是HP添加
                            {
                                (item.isEffectRate ? heroBattleData.battleGetRoleDataRatio : heroBattleData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                                // Battle bucket bonuses pile up on each tick, so +10 attack every
                                // 3 s gives +30 after 9 s, until StopBattleSkill clears them.
                                heroBattleData.UpdateBattleRoleData(true);//重新计算英雄战斗数据
                                if (item.configSkill.status != null)//异常状态
                                    AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                                UpdateShowAll();
                            }

                        });
                        battleSkillTimers.Add(timer);
                    }
                }
                else
                {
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
                        // condition[2] serves as the one-shot delay; 0 or less becomes 0.02 s, so
                        // the skill fires almost right after SetTarget.
                        float time = item.configSkill.condition[2];
                        if (time <= 0)
                            time = 0.02f;
                        XTimer.In(time, 1, x =>
                        {
                            UseAttackTypeSkill(item);
                        });
                    }
                }
            }
        }
    }

    /// <summary>伤害技能</summary>
    private void UseSkills_104(float conditionTarget = 1)
    {
        // conditionTarget 1 means the hero was hit by a normal attack, and 0 means the hero landed
        // one. Filters run in order: condition type, probability roll, remaining uses, inborn. The
        // roll comes before the use check, so prob 0.3 lets about 30% of triggers through.
        var battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(104);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (var item in battleSkillDatas)
            {
                if (item.configSkill.condition[1] != conditionTarget)
                    continue;//判定类型
                if (UnityEngine.Random.value >= item.configSkill.prob)
                    continue;//概率判定
                if (item.canUseCount <= 0)
                    continue;
                if (heroSkillIds.Contains(item.skill_ID))
                    continue;

                // Self-targeted HP heals do not lower canUseCount here; other stats go to the
                // battle buckets, and the skill's status, which may be null, is put on the hero.
                if (item.configSkill.target == 0)
                {
                    if (item.changeParamType == (int)AttributeType.HP)
                    {
                        double hp = (item.isEffectRate ? item.skillEffectLastValue * heroBattleData.battleLastRoleData.HPMax : item.skillEffectLastValue);
                        AddHp(hp);
                    }
                    else
                    {
                        //修改角色属性
                        (item.isEffectRate ? heroBattleData.battleGetRoleDataRatio : heroBattleData.battleGetRoleData)[item.changeParamType] += item.skillEffectLastValue;
                        heroBattleData.UpdateBattleRoleData(true);
                        AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                        UpdateShowAll();
                    }
                }
                else
                {
                    //只首次使用
                    if (item.configSkill.once == 1)
                    {
                        // Among once-skills, only attack skills (effect[0] == 0) act here, and
                        // their count drops from 1 to 0, so they fire at most once per SetTarget.
                        if (item.configSkill.effect[0] == 0)
                        {
                            UseAttackTypeSkill(item);
                            item.canUseCount--;
                        }
                    }
                    //固定时间
                    else if (item.configSkill.time > 0)
                    {
                        // Timed effects become a debuff on the monster that lasts configSkill.time
                        // seconds; this path leaves canUseCount unchanged.
                        DebuffData debuffData = new DebuffData();
                        debuffData.debuffValue = item.skillEffectLastValue;
                        debuffData.type = item.changeParamType;
                        debuffData.valueOrRate = item.configSkill.effect[1];
                        currentTarget.AddDebuff(debuffData);
                        XTimer.In(item.configSkill.time, 1, x =>
                        {
                            currentTarget.RemoveDebuff(debuffData);
                        });
                    }
                    else
                    {
                        //修改目标属性
                        if (item.configSkill.effect[0] == 0)
                            UseAttackTypeSkill(item);
                        // The skill's status, which may be null, is passed to the monster whether
                        // or not an attack was launched.
                        currentTarget.AddStatus(item.configSkill.status, item.configSkillLv.statusTimeRate);
                    }
                }
            }
        }
    }

    /// <summary>血量技能 102：血量少于上限比例才发动 103：血量多于上限比例才发动</summary>
    protected void UseSkills_102Or103(double hp, double hpMax, float conditionTarget = 1, int conditionId = 102)
    {
        // ratio is hp / hpMax; at 300/1000 = 0.3, a 102 skill with condition[2] 0.5 fires (0.3 <
        // 0.5) and a 103 skill with 0.5 does not. conditionTarget 0 checks the hero's HP and 1 the
        // enemy's. For any other conditionId, canUse stays false on self-targeted skills.
        var battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(conditionId);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            // Double division does not throw; hpMax 0 gives Infinity or NaN, and NaN fails both
            // comparisons.
            double ratio = hp / hpMax;
            foreach (var item in battleSkillDatas)
            {
				if (item.configSkill.condition[1] != conditionTarget)
					continue;//判定类型
				if (UnityEngine.Random.value >= item.configSkill.prob)
					continue;//概率判定
				if (item.canUseCount <= 0)
					continue;
				if (heroSkillIds.Contains(item.skill_ID))
					continue;
                if (item.configSkill.target == 0)
                {
                    bool canUse = false;
                    if (conditionId == 102)
                        canUse = ratio < item.configSkill.condition[2];
                    else if (conditionId == 103)
                        canUse = ratio > item.configSkill.condition[2];

                    // A heal happens only when the threshold is met, and its count drops only for
                    // once-skills.
                    if (item.changeParamType == (int)AttributeType.HP)
                    {
                        //判定当前血量
                        if (canUse)
                        {
                            double hp_ = (item.isEffectRate ? item.skillEffectLastValue * heroBattleData.battleLastRoleData.HPMax : item.skillEffectLastValue);
                            AddHp(hp_);
                            item.canUseCount = (item.configSkill.once > 0) ? (item.canUseCount - 1) : item.canUseCount;
                        }
                    }
                    else
                    {
                        // Each skill keeps at most one buff, keyed by skill ID. Meeting the
                        // threshold again overwrites its value, and losing the threshold removes
                        // it. The use count drops only when the threshold is met.
                        var buffData = heroBattleData.buffDatas.buffs.FirstOrDefault(x => x.skillID == item.skill_ID);
                        if (canUse)//判定当前血量
                        {
                            item.canUseCount = (item.configSkill.once > 0) ? (item.canUseCount - 1) : item.canUseCount;
                            if (buffData == null)
                            {
                                BuffData data = new BuffData();
                                data.skillID = item.skill_ID;
                                data.buffValue = item.skillEffectLastValue;
                                data.type = item.changeParamType;
                                data.valueOrRate = item.configSkill.effect[1];
                                heroBattleData.buffDatas.buffs.Add(data);
                            }
                            else
                            {
                                buffData.buffValue = item.skillEffectLastValue;
                            }
                        }
                        else
                        {
                            if (buffData != null)//清除
                                heroBattleData.buffDatas.buffs.Remove(buffData);
                        }
                        // Stats are rebuilt and redrawn on every pass for non-HP self skills, even
                        // when no buff changed.
                        heroBattleData.UpdateBattleRoleData(true);
                        UpdateShowAll();
                    }
                }
                else
                {
                    // Only once-skills that are attacks act for non-self targets; they share the
                    // same 102/103 comparison as self skills.
                    if (item.configSkill.once == 1)
                    {
                        // 102 fires below the ratio and 103 above it.
                        bool canUse = conditionId == 102 ? ratio < item.configSkill.condition[2] : ratio > item.configSkill.condition[2];
                        if (item.configSkill.effect[0] == 0)
                            if (canUse)
                            {
                                UseAttackTypeSkill(item);
                                item.canUseCount = (item.configSkill.once > 0) ? (item.canUseCount - 1) : item.canUseCount;
                            }
                    }
                }
            }
        }
    }

    /// <summary>命中技能系 105：闪避 106：暴击</summary>
    protected void UseSkills_105Or106(float conditionTarget, int conditionId = 105)
    {
        // conditionTarget follows the mapping in On_actionBeHurtInfo and OnAttackTargetBeHurt.
        // Self-targeted skills act only when they change HP; target skills act only as attacks and
        // only while the monster is alive.
        var battleSkillDatas = BattleSkillDatas.InstHeroSkill.GetSkillsByConditionId(conditionId);
        if (battleSkillDatas != null && battleSkillDatas.Count > 0)
        {
            foreach (var item in battleSkillDatas)
            {
                if (item.configSkill.condition[1] != conditionTarget)
                    continue;//判定类型
                if (UnityEngine.Random.value >= item.configSkill.prob)
                    continue;//概率判定
                if (item.canUseCount <= 0)
                    continue;
                if (heroSkillIds.Contains(item.skill_ID))
                    continue;

                if (item.configSkill.target == 0)
                {
                    if (item.changeParamType == (int)AttributeType.HP)
                    {
                        double hp = (item.isEffectRate ? item.skillEffectLastValue * heroBattleData.battleLastRoleData.HPMax : item.skillEffectLastValue);
                        AddHp(hp);
                        item.canUseCount = (item.configSkill.once > 0) ? (item.canUseCount - 1) : item.canUseCount;
                    }
                }
                else
                {
                    if (item.configSkill.effect[0] == 0)
                    {
                        if (!currentTarget.enemyData.isDie)
                        {
                            UseAttackTypeSkill(item);
                            item.canUseCount = (item.configSkill.once > 0) ? (item.canUseCount - 1) : item.canUseCount;
                        }
                    }
                }
            }
        }
    }

    /// <summary>创建角色技能效果</summary>
    protected virtual void UseAttackTypeSkill(BattleSkillData battleSkillData)
    {
        // The effect from GetSkillEffect starts at the hero and tweens to the monster's position
        // at call time over skillMoveTime. On arrival, damage is a fraction of the monster's max
        // HP when isEffectRate is set, so 0.1 × 5000 = 500; otherwise it is the flat value. Only
        // condition-105 skills may crit.
        if (!IsCanUseSkill())
            return;
        //防止对象已被销毁
        if (transform == null)
            return;

        if (!currentTarget.enemyData.isDie)
        {
            //创建角色效果攻击技能
            GameObject skillEff = GetSkillEffect(battleSkillData.skill_ID.ToString());
            skillEff.transform.position = this.transform.position;
            skillEff.SetActive(true);

            var skillText = skillEff.GetComponentInChildren<UIText>();
            skillText.SetText(battleSkillData.configSkill.skillName);

            skillEff.transform.DOMove(currentTarget.transform.position, skillMoveTime).OnComplete(() =>
            {
                skillEff.SetActive(false);
                //计算技能伤害==伤害=技能基数*怪血量
                double damage = battleSkillData.isEffectRate ? battleSkillData.skillEffectLastValue * currentTarget.getHpMax : battleSkillData.skillEffectLastValue;
                bool isCanCrit = battleSkillData.configSkill.condition[0] == 105;
                currentTarget.BeHurtSkillDamage(heroBattleData, damage, battleSkillData.skill_ID, isCanCrit);//攻击
                if (battleSkillData.configSkill.status != null)//异常状态
                    currentTarget.AddStatus(battleSkillData.configSkill.status, battleSkillData.configSkillLv.statusTimeRate);
            });

        }

    }

    /// <summary>当新的战斗开始时被调用</summary>
    protected virtual void BeginNewBattle() { }

    internal override bool IsCanUseSkill()
    {
        // Stun, CannotUseSkill, death or an ended battle each block timed and triggered skills.
        if (heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.Stuned) ||
            heroBattleData.roleStatusDatas.HasStatus(RoleStatusType.CannotUseSkill) ||
            heroBattleData.isDie)
            return false;
        //战斗已结束
        if (BattleDataManager.Instance.isEnd)
            return false;
        return true;
    }

    /// <summary>复活</summary>
    public override void ReviveRole()
    {
        // The base revive runs before the data revive; then the counter, the effect and the
        // condition-4 skills follow, and those skills see the restored HP.
        base.ReviveRole();

        heroBattleData.ReviveRole();
        //重新计算属性
        UpdateShowAll();
        // This shared counter on the battle manager counts revives across the whole battle, not
        // per actor.
        BattleDataManager.Instance.heroReviveCount++;

        //复活特效
        ShowPassiveSkillStyle("Revive");
        UseSkillsByConditionId(4, "【复活生效的技能】");
    }
    #endregion

    #region 设置DeBuff
    internal void AddDebuff(DebuffData debuffData)
    {
        // Each debuff change rebuilds the battle stats and redraws at once, so timed debuffs take
        // effect and expire immediately.
        heroBattleData.debuffDatas.debuffs.Add(debuffData);
        heroBattleData.UpdateBattleRoleData(true);
        UpdateShowAll();
    }
    internal void ClearDebuffAll()
    {
        heroBattleData.debuffDatas.debuffs.Clear();
        heroBattleData.UpdateBattleRoleData(true);
        UpdateShowAll();
    }
    internal void RemoveDebuff(DebuffData debuffData)
    {
        // List.Remove deletes the first equal element, so callers pass back the same DebuffData
        // they added, as UseSkills_104's timer does.
        heroBattleData.debuffDatas.debuffs.Remove(debuffData);
        heroBattleData.UpdateBattleRoleData(true);
        UpdateShowAll();
    }
    #endregion
}
