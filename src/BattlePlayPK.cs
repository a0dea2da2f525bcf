/*
 * Runs one hero-against-monster fight in the scene. Init picks the hero actor component by hero
 * id, builds fresh battle data and hides the monster; message handlers registered in OnEnable then
 * drive the fight. Battle_SetAttackGrid stores enemyData, which lets Update tick both actors after
 * a half-second delay. Update settles deaths through revive counts, a one-time ad-revive prompt or
 * game over, and OnKillEnemy clears enemyData so a new target can be set. Reward handlers write
 * bonuses into heroBattleData's tables, rebuild its level and battle data, then refresh the hero
 * display.
 */
using Configs;
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 玩法二玩法三玩法四场景中管理
/// </summary>
public class BattlePlayPK : MonoBehaviour
{
    /// <summary>
    /// Scales the frame time that Update passes to both actors' UpdateLogic; at 0 combat logic
    /// receives zero time while pkTime still counts real frames.
    /// </summary>
    [Range(0, 60), SerializeField]
    private float playSpeed = 1f;
    /// <summary>
    /// Recreated by Init from the hero's lobby data and published to BattleDataManager as
    /// current_HeroData; every reward handler below changes this instance.
    /// </summary>
    [SerializeField]
    private HeroBattleData heroBattleData;
    /// <summary>
    /// 玩家
    /// </summary>
    internal BattleActorHero actorHero { get; private set; }
    /// <summary>
    /// 怪物
    /// </summary>
    internal BattleActorMonster actorMonster { get; private set; }
    /// <summary>
    /// 副本怪物数据Temp为自动点击网格PK
    /// </summary>
    private LevelEnemyData enemyData;
    /// <summary>
    /// 管理人物场景对象
    /// </summary>
    private Transform actorHeroTsf;
    /// <summary>
    /// 是否结束
    /// </summary>
    private bool isEndGame;
    /// <summary>
    /// 战斗频率计时
    /// </summary>
    private float pkTime;
    /// <summary>
    /// 是否打开过复活广告，每场战斗只允许打开一次。
    /// </summary>
    private bool hasPromptAdRevive;

    private void Awake()
    {
    }

    /// <summary>
    /// Handlers and Update dereference actorHero and heroBattleData, so Init has to run before any
    /// battle message arrives.
    /// </summary>
    internal void Init()
    {
        enemyData = null;
        // Must be found before LoadHeroActorCode, which adds the hero component to this child's
        // GameObject.
        actorHeroTsf = transform.Find("actorHero");
        // Expects a child named actorMonster with a BattleActorMonster; if Find returns null, the
        // GetComponent call throws.
        this.actorMonster = transform.Find("actorMonster").GetComponent<BattleActorMonster>();
        // Clears the guard that limits the ad-revive prompt to once per battle.
        hasPromptAdRevive = false;

        int heroID = BattleDataManager.Instance.currentHeroID;
        this.actorHero = LoadHeroActorCode(heroID);

        actorHero.InitFind();
        actorMonster.InitFind();
        // The monster stays hidden until Battle_SetAttackGrid gives it enemy data.
        actorMonster.gameObject.SetActive(false);

        PlayerData.allHero.AddHero(heroID);

        HeroLobbyData heroLobbyData = PlayerData.GetHeroLobbyData(heroID);
        // A new HeroBattleData each Init, so bonuses gathered in an earlier battle are not carried
        // in this object.
        heroBattleData = new HeroBattleData(heroLobbyData);
        BattleDataManager.Instance.currentHeroConfig = heroLobbyData.heroLvData.heroConfigData;
        BattleDataManager.Instance.current_HeroData = heroBattleData;

        //清除怪物技能数据
        BattleActorMonster.bossSkillDatas.ClearAllData();
        BattleActorMonster.monsterName = "";
        BattleDataManager.Instance.current_MonsterData = null;

        // Lets Update resume ticking after an earlier game over.
        isEndGame = false;
        // Pushes the freshly built heroBattleData into the actor; it must come after the data is
        // created above.
        UpdateShowHero();
    }


    /// <summary>
    /// Maps hero ids 1 to 5 onto BattleActorHero_1 through BattleActorHero_5 and any other id, for
    /// example 7, onto the base BattleActorHero. On a repeat Init the old component is destroyed,
    /// but Unity defers Destroy to the end of the frame, so both components exist briefly.
    /// </summary>
    private BattleActorHero LoadHeroActorCode(int currentHeroID)
    {
        if (actorHero != null)
        {
            GameObject.Destroy(actorHero);
        }
        switch (currentHeroID)
        {
            case 1:
                {
                    //圣光骑士
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero_1>();
                }
            case 2:
                {
                    //龙骑士
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero_2>();
                }
            case 3:
                {
                    //暗精灵
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero_3>();
                }
            case 4:
                {
                    //黑暗女王或女武神
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero_4>();
                }
            case 5:
                {
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero_5>();
                }
            default:
                {
                    return this.actorHeroTsf.gameObject.AddComponent<BattleActorHero>();
                }
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// Battle messages are heard only while this object is enabled; each AddListener here is paired
    /// with a RemoveListener in OnDisable, and a new message needs both.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener<LevelEnemyData>("Battle_SetAttackGrid", Battle_SetAttackGrid);
        Messenger.AddListener<CombineAward_Rrandom>("Battle_GetGridCombineAward", OnBattle_GetGridCombineAward);
        Messenger.AddListener("Battle_EndLayerAward", Battle_EndLayerAward);
        Messenger.AddListener("Battle_StartAuto", Battle_StartAuto);
        Messenger.AddListener("Battle_StopAuto", Battle_StopAuto);

        Messenger.AddListener<Skill>("Battle_OnSelectLevelSkill", Battle_OnSelectLevelSkill);
        Messenger.AddListener<BattleLayerAwardData>("Battle_OnSelectLayerAward", Battle_OnSelectLayerAward);
        Messenger.AddListener("Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill", OnEnterNewLayer_UseAttributePromotionLevelSkill);
        Messenger.AddListener("Battle_EndReturnMain", Battle_EndReturnMain);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<LevelEnemyData>("Battle_SetAttackGrid", Battle_SetAttackGrid);
        Messenger.RemoveListener<CombineAward_Rrandom>("Battle_GetGridCombineAward", OnBattle_GetGridCombineAward);
        Messenger.RemoveListener("Battle_EndLayerAward", Battle_EndLayerAward);
        Messenger.RemoveListener("Battle_StartAuto", Battle_StartAuto);
        Messenger.RemoveListener("Battle_StopAuto", Battle_StopAuto);

        Messenger.RemoveListener<Skill>("Battle_OnSelectLevelSkill", Battle_OnSelectLevelSkill);
        Messenger.RemoveListener<BattleLayerAwardData>("Battle_OnSelectLayerAward", Battle_OnSelectLayerAward);
        Messenger.RemoveListener("Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill", OnEnterNewLayer_UseAttributePromotionLevelSkill);
        Messenger.RemoveListener("Battle_EndReturnMain", Battle_EndReturnMain);

        // Puts the global time scale back to normal whenever the battle object is disabled.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Stops hero skills and monster timers so nothing keeps firing after leaving for the main
    /// screen.
    /// </summary>
    private void Battle_EndReturnMain()
    {
        actorHero.StopBattleSkill();
        actorMonster.StopAllTimer();
    }

    private void OnEnterNewLayer_UseAttributePromotionLevelSkill()
    {
        actorHero.OnEnterNewLayer_UseAttributePromotionLevelSkill();
    }

    #region 战斗中选择奖励的事件==============================

    /// <summary>
    /// 战斗中选择奖励
    /// </summary>
    /// <param name="layerAwardData"></param>
    private void Battle_OnSelectLayerAward(BattleLayerAwardData layerAwardData)
    {
        // isRate picks the ratio table and turns a percentage into a fraction. For example, value
        // 15 with isRate adds 0.15 to levelGetRoleDataRatio; without isRate it adds 15 to
        // levelGetRoleData.
        BaseRoleData baseRoleData = layerAwardData.isRate ? heroBattleData.levelGetRoleDataRatio : heroBattleData.levelGetRoleData;
        float value = layerAwardData.isRate ? 0.01f * layerAwardData.value : layerAwardData.value;

        // A revive award raises the revive count instead of writing into a table.
        if (layerAwardData.type == (int)AttributeType.Revive)
        {
            heroBattleData.AddRevive(value);
        }
        else
        {
            baseRoleData[layerAwardData.type] += value;
        }

        // The level data is rebuilt before the battle data, and the display is refreshed last, so
        // the new bonus reaches what is shown.
        heroBattleData.UpdateLevelRoleData();
        heroBattleData.UpdateBattleRoleData(true);
        actorHero.UpdateShowAll();
    }

    /// <summary>
    /// 战斗场景修改主角数据
    /// </summary>
    /// <param name="skill"></param>
    private void Battle_OnSelectLevelSkill(Skill skill)
    {
        // Registers the skill, or raises its level by one if it is already held.
        BattleSkillDatas.InstHeroSkill.AddLevelsSkill(skill.skillId, 0, true);
        BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(skill.skillId);
        // Only condition-1 skills change stats here; skills with other conditions are only
        // registered for their own triggers.
        if ((int)skill.condition[0] == 1)
        {
            // Both level-skill tables are cleared and rebuilt from every registered condition 1
            // skill. This keeps re-leveling a skill from adding its bonus twice.
            heroBattleData.levelSkillGetRoleData.ClearData();
            heroBattleData.levelSkillGetRoleDataRatio.ClearData();

            // Skills listed in actorHero.heroSkillIds are skipped. effect[1] equal to 1 picks the
            // flat table and any other value picks the ratio table. The amount is effect[2] times
            // the level rate, for example 20 × 1.5 = 30.
            foreach (var item in BattleSkillDatas.InstHeroSkill.dicSkillIdAndSkillDatas)
            {
                if (!actorHero.heroSkillIds.Contains(item.Key) && (int)item.Value.configSkill.condition[0] == 1)
                {
                    float[] effect = item.Value.configSkill.effect;
                    float effectRate = item.Value.configSkillLv.skillEffectRate;
                    float value = effect[2] * effectRate;
                    BaseRoleData target = effect[1] == 1 ? heroBattleData.levelSkillGetRoleData : heroBattleData.levelSkillGetRoleDataRatio;

                    int type = (int)effect[0];
                    if (type == (int)AttributeType.HP)
                    {
                        // Type 0 heals at once and is not stored in the tables, so only the skill
                        // just picked heals.
                        if (item.Key == skill.skillId)
                            actorHero.AddHp(value);
                    }
                    else if (type == (int)AttributeType.Revive)
                    {
                        // Like healing, a revive is granted only for the skill just picked, so
                        // rebuilding does not grant it again for skills already held.
                        if (item.Key == skill.skillId)
                            heroBattleData.AddRevive(value);
                    }
                    else
                    {
                        // Accumulates, because several held skills can target the same attribute.
                        target[type] += value;
                    }
                }
            }
            heroBattleData.UpdateLevelRoleData();
            heroBattleData.UpdateBattleRoleData(true);
            actorHero.UpdateShowAll();
        }
    }
    #endregion


    /// <summary>
    /// 自动pk
    /// </summary>
    internal void Battle_StartAuto()
    {
        // Started by name so that StopCoroutine with the same string can stop it; the string
        // overload stops only coroutines started by name.
        StartCoroutine("IE_AutoPK");
    }

    internal void Battle_StopAuto()
    {
        StopCoroutine("IE_AutoPK");
    }

    /// <summary>
    /// Each loop pass waits at least one second, so the loop never spins within a frame. With no
    /// enemy it waits, then asks the grid manager to choose an auto-attack target. When entering
    /// the next layer is allowed, it waits until the selection UI closes. The loop ends once auto
    /// battle is switched off.
    /// </summary>
    private IEnumerator IE_AutoPK()
    {
        WaitForSeconds waitObj = new WaitForSeconds(1f);
        // A short delay before the first check.
        yield return new WaitForSeconds(0.1f);
        while (gameObject.activeInHierarchy)
        {
            //检测是否自动战斗，因为再次进入战斗场景后已经打开了战斗界面则不触发自动战斗可能导致问题
            //使用过广告复活则不自动战斗
            if (!BattleDataManager.Instance.isAutoBattle) break;
            //检测没有敌人等待时
            if (enemyData == null)
            {
                // The WaitForSeconds object is reused on every wait instead of being created
                // again.
                yield return waitObj;
                if (BattleGridsManager.actionSetCanAutoAttackTarget != null)
                {
                    BattleGridsManager.actionSetCanAutoAttackTarget();
                }
            }

            yield return waitObj;
            if (BattleDataManager.Instance.isCanClickEnterNextLayer)
            {
                //是否打开了抽奖界面
                if (BattleDataManager.Instance.isShowSelectUI > 0)
                {
                    // Polls once per second until isShowSelectUI drops back to 0.
                    while (BattleDataManager.Instance.isShowSelectUI > 0)
                    {
                        yield return waitObj;
                    }
                }
                else
                {
                    yield return waitObj;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// 通过一个层后获得的奖励
    /// </summary>
    private void Battle_EndLayerAward()
    {
        // Heal for clearing a layer: HPMax 1000 × layerAddHpProp 0.2 restores 200 HP.
        double value = heroBattleData.battleLastRoleData.HPMax * BattleDataManager.Instance.mapConfig.layerAddHpProp;
        actorHero.AddHp(value);
    }

    /// <summary>
    /// 客户端接收到战斗中获得天赋组合奖励后的处理逻辑
    /// </summary>
    /// <param name="combineAward_Rrandom"></param>
    private void OnBattle_GetGridCombineAward(CombineAward_Rrandom combineAward_Rrandom)
    {
        CombineAward combineAward = combineAward_Rrandom.combineAward_Config;
        // The award is cached in BattleDataManager before it is applied here.
        BattleDataManager.Instance.CacheCombineAward(combineAward);
        float combineAwardValue = combineAward_Rrandom.combineAward_LastValue;
        string content = JsonMapper.ToJson(combineAward);
        Debug.Log("获取组合奖励==>\n" + content);

        // Builds the prompt text. A flat award (isAttrNum 1) shows the value with two decimals,
        // for example 5 becomes "5.00". A ratio award is shown as a percentage, for example 0.125
        // becomes "12.50%".
        string typeName = ConfigManager.Attributes[combineAward.addAttrType].attributeName + "+";
        if (combineAward.isAttrNum == 1)
        {
            typeName += combineAward_Rrandom.combineAward_LastValue.ToString("F2");
        }
        else
        {
            typeName += (combineAward_Rrandom.combineAward_LastValue * 100).ToString("F2") + "%";
        }

        string contentMessage = "组合奖励：" + typeName;
        Debug.Log(contentMessage);
        MonoSingleton<AssetManager>.Instance.Open<global::UIPrompt>(new object[] { contentMessage });

        // Types below 100 change hero attributes. Types 100, 101 and 102 grant exp, coins and
        // diamonds. Any other type of 100 or more does nothing beyond the prompt and the cache.
        if (combineAward.addAttrType < 100) //影响角色属性的
        {
            BaseRoleData baseRoleData = combineAward.isAttrNum == 1 ? heroBattleData.levelGetRoleData : heroBattleData.levelGetRoleDataRatio;
            if (combineAward.addAttrType == (int)AttributeType.Revive)
            {
                heroBattleData.AddRevive(combineAwardValue);
            }
            else if (combineAward.addAttrType == (int)AttributeType.HP)
            {
                // A percentage HP award heals at once: HPMax 1000 × 0.1 restores 100 HP.
                if (combineAward.isAttrNum == 0)
                {
                    double value = heroBattleData.battleLastRoleData.HPMax * combineAwardValue;
                    actorHero.AddHp(value);
                }
            }
            else
            {
                baseRoleData[combineAward.addAttrType] += combineAwardValue;
                if (combineAward.addAttrType == (int)AttributeType.HP)
                {
                    heroBattleData.battleLastRoleData.ClampHp();
                }
            }
            heroBattleData.UpdateLevelRoleData();
            heroBattleData.UpdateBattleRoleData(true);
            actorHero.UpdateShowAll();
        }
        else
        {
            if (combineAward.addAttrType == 100)//获得经验
            {
                // The cast truncates, so 12.7 grants 12.
                BattleDataManager.Instance.AddExp((int)combineAwardValue);
            }
            else if (combineAward.addAttrType == 101)//获得金币
            {
                BattleDataManager.Instance.AddCoin((int)combineAwardValue);
            }
            else if (combineAward.addAttrType == 102)//获得钻石
            {
                BattleDataManager.Instance.AddDiamond((int)combineAwardValue);
            }
        }


    }

    /// <summary>
    /// 设置挑战数据
    /// </summary>
    /// <param name="eData"></param>
    private void Battle_SetAttackGrid(LevelEnemyData eData)
    {
        MonoSingleton<SoundManager>.Instance.PlaySound("zhanDouKaiShi");
        // Clears debuffs left over from the previous fight before the new one starts.
        actorHero.ClearDebuffAll();
        // Publishes both combatants so other code can read the current matchup.
        BattleDataManager.Instance.current_MonsterData = eData;
        BattleDataManager.Instance.current_HeroData = heroBattleData;

        this.enemyData = eData;
        actorMonster.SetData(eData);
        actorMonster.gameObject.SetActive(true);
        actorMonster.SetTarget(actorHero);
        // The monster's opening skills fire once, 0.1 s after setup.
        XTimer.In(0.1f, 1, (x) =>
        {
            actorMonster.UseBeginSkills();
        });
        actorHero.SetTarget(actorMonster);
        // The negative start makes Update wait 0.5 s before the first combat tick.
        pkTime = -0.5f;
    }

    /// <summary>
    /// 击杀怪物
    /// </summary>
    private void OnKillEnemy()
    {
        // enemyData is still needed for the boss heal, the death sound and the broadcast, so it is
        // set to null only after them. Setting it to null stops combat in Update and lets auto PK
        // request a new target.
        if (enemyData.isBoss)
        {
            KillBossAddHp();
        }
        PlayMonsterDieAudio();
        Messenger.Broadcast("Battle_KillMonster", enemyData);
        enemyData = null;
        actorMonster.StopAllTimer();
        actorMonster.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放怪物死亡音效
    /// </summary>
    private void PlayMonsterDieAudio()
    {
        // A monster without config plays no sound; only types 1 to 3 have a death sound.
        if (enemyData.monsterConfig==null) return;
        int type = enemyData.monsterConfig.type;
        if (type == 1)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound("zhiZhuLeiSiWang");
        }
        else if (type == 2)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound("zhuLeiSiWang");
        }
        else if (type == 3)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound("langLeiSiWang");
        }
    }

    private void KillBossAddHp()
    {
        // Only a LevelBossData heals, since the cast gives null for any other type. The heal ratio
        // is looked up by bossTypeIndex, for example HPMax 2000 × 0.3 = 600, rounded to two
        // decimals.
        LevelBossData bossData = actorMonster.enemyData as LevelBossData;
        if (bossData != null)
        {
            float killBossHpProp = BattleDataManager.Instance.mapConfig.killBossAddHpProp[bossData.bossTypeIndex];
            double value = actorHero.getHpMax * killBossHpProp;
            value = Math.Round(value, 2);
            actorHero.AddHp(value);
            Debug.Log(string.Format("<color=green>击杀Boss恢复血量比例{0},值{1}</color>", killBossHpProp, value));
        }
    }

    /// <summary>
    /// 更新显示玩家信息
    /// </summary>
    private void UpdateShowHero()
    {
        actorHero.SetData(heroBattleData);
    }

    /// <summary>
    /// Does nothing after a local or global game over, or while no enemy is set.
    /// </summary>
    private void Update()
    {
        if (isEndGame)
        {
            return;
        }
        if (BattleDataManager.Instance.isEnd)
        {
            return;
        }

        if (enemyData != null)
        {
            //主角与怪物PK过程
            pkTime += Time.deltaTime;
            //0.5秒开始按照pkTime刷新，有时直接调用导致bug
            if (pkTime < 0) return;

            // Scaled frame time for combat; pkTime above uses unscaled frame time.
            float deltaTime = Time.deltaTime * playSpeed;

            // Both actors tick only while both are alive, so neither acts on the frame a death is
            // being settled.
            if (!heroBattleData.isDie && !enemyData.isDie)
            {
                actorHero.UpdateLogic(deltaTime);
                actorMonster.UpdateLogic(deltaTime);
            }

            // A stored revive is used first, then a one-time ad prompt if BattleDataManager still
            // allows one, and otherwise the game ends. While the prompt is open the hero stays
            // dead, so this branch runs every frame.
            if (heroBattleData.isDie == true)
            {
                actorHero.UpdateShowHp();
                if (heroBattleData.battleLastRoleData.revive >= 1)
                {
                    actorHero.ReviveRole();
                }
                else
                {
                    if (BattleDataManager.Instance.canPromptAdRevive > 0)
                    {
                        OpenPromptAdRevive();
                    }
                    else
                    {
                        isEndGame = true;
                        BattleDataManager.Instance.isEnd = true;
                        Messenger.Broadcast("Battle_GameOver");
                    }
                }
            }

            // Checked after the hero, so if both die on the same frame both branches run. A
            // monster with no revive left ends the hero's running skills, triggers condition-3
            // (on-kill) skills, and is removed.
            if (enemyData.isDie == true)
            {
                Debug.Log("怪物死亡");
                if (enemyData.lastEnemyData.revive >= 1)
                {
                    actorMonster.ReviveRole();
                }
                else
                {
                    actorHero.StopBattleSkill();
                    actorHero.UseSkillsByConditionId(3, "【当击败敌人触发使用的技能】");
                    OnKillEnemy();
                }
            }
        }
    }

    /// <summary>
    /// Update calls this every frame while the hero is dead, so the flag makes the prompt open only
    /// once. Accepting plays the ad, declining ends the game, and the dialog closes in both cases.
    /// </summary>
    private void OpenPromptAdRevive()
    {
        if (hasPromptAdRevive) return;
        hasPromptAdRevive = true;
        Action<bool> cb = (bool isOpenAd) =>
        {
            if (isOpenAd)
            {
                OpenLookAd("广告复活", 1, "");
            }
            else
            {
                isEndGame = true;
                BattleDataManager.Instance.isEnd = true;
                Messenger.Broadcast("Battle_GameOver");
            }
            MonoSingleton<AssetManager>.Instance.Close<UIPromptAD>();

        };
        MonoSingleton<AssetManager>.Instance.Open<UIPromptAD>("观看广告可以满血复活，\n是否复活？", cb);
    }

    /// <summary>
    /// On reward, one revive is added after 1 s; Update then finds revive ≥ 1 and revives the hero.
    /// The prompt guard is reset so a later death can prompt again if BattleDataManager still
    /// allows it. A load or play failure shows a confirm dialog whose callback ends the battle.
    /// </summary>
    private void OpenLookAd(string rewardName, int rewardCount, string extraData = "")
    {
        GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
            .OnLoadFail(ret =>
            {
                Action cb = LookAdRevive_Fail;
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("加载广告失败：\n" + ret.Message, cb);
            })
            .OnLoadSuccess(ret =>
            {

            })
            .OnPlayFail(ret =>
            {
                Action cb = LookAdRevive_Fail;
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("播放广告失败：\n" + ret.Message, cb);
            })
            .OnPlaySuccess(ret =>
            {

            })
            .OnReward(ret =>
            {
                PlayerData.CacheLookAdSucceedNum();
                XTimer.In(1, 1, (x) =>
                {
                    actorHero.heroBattleData.AddRevive(1);
                    hasPromptAdRevive = false;
                });
            });
    }

    private void LookAdRevive_Fail()
    {
        // Guards against broadcasting game over twice when the battle has already ended.
        if (!isEndGame)
        {
            isEndGame = true;
            BattleDataManager.Instance.isEnd = true;
            Messenger.Broadcast("Battle_GameOver");
        }
    }

}
