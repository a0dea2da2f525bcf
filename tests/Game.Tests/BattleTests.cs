/*
 * Checks the board and the fight rules over a whole run. This covers starting a board, path
 * dragging and its refusals, layer clearing and its pay, combo awards, the battle views and
 * settings, retreat and its pay rates, once-only skills and the damage formulas. Most tests start
 * a run through BattleTest and then act by UI path. They read results back from BattleDataManager,
 * PlayerData, the hero and monster data, and Engine.Dump. A few tests skip the UI: after StartGame
 * they build run data with BattleDataManager.CreateNewData and sample random loot, combo awards
 * and monster growth many times.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : BattleTest
    {
        [Fact]
        public void StartShowsTheBoardOfLayerOneAndTheNewPlayersHint()
        {
            // The hint shows once a process; a new process starts with the flag clear.
            typeof(UIBattle).GetField("isPromptNewPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // The hint flag is a private static, set through reflection so the hint shows whatever
            // earlier tests ran in this process.
            StartBattle();
            Assert.Equal(ConfigManager.Maps[1].mapName, TextOf("UIBattle/top/textMapName"));
            Assert.Equal("第1层", TextOf("UIBattle/top/textMapLayer"));
            var monsters = Board.grids.Cast<BattleGridsManager.GridItem>().Where(g => g.enemyData != null).ToList();
            // Layer 1 holds nine monsters, all within the 3 × 3 corner; index 3 of each row and
            // column holds no monster.
            Assert.Equal(9, monsters.Count);
            Assert.All(monsters, g => Assert.True(g.gridData.indexX < 3 && g.gridData.indexY < 3));
            // Each monster's grid shows its HP rounded to a whole number.
            Assert.All(monsters, g => Assert.Equal(g.enemyData.lastEnemyData.HP.ToString("F0"), TextOf(EnemyAt(g.gridData.indexX, g.gridData.indexY) + "/params/textHp")));
            Assert.Equal(LevelGridState.CanGo, Grid(0, 0).gridData.gridState);
            Engine.Wait(1);
            // The new player hint comes about a second after the start.
            Assert.Contains("滑动格子中红棋到相邻的\n活跃怪物即可开始攻击！", Prompts());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DraggingOntoAReachableMonsterFightsItAndOpensTheNextGrids()
        {
            StartBattle();
            // (1,1) cannot be reached from the start, so the drag is refused.
            Engine.Drag("imgPlayerHero", EnemyAt(1, 1));
            Assert.Contains("该区域暂时不能到达！", Prompts());
            // (0,0) to (1,1) is a diagonal step, so the planned path is refused and no fight
            // starts.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0), EnemyAt(1, 1));
            Assert.Contains("预设路径错误！", Prompts());
            Assert.Null(BattleDataManager.Instance.current_MonsterData);

            Attack((0, 0));
            Assert.True(Grid(0, 0).enemyData.isDie);
            // Run exp starts at 0, so one kill leaves exactly monsterExp.
            Assert.Equal(ConfigManager.Maps[1].monsterExp, BattleDataManager.Instance.exp);
            // Killing (0,0) opens its two neighbours.
            Assert.Equal(LevelGridState.CanGo, Grid(0, 1).gridData.gridState);
            Assert.Equal(LevelGridState.CanGo, Grid(1, 0).gridData.gridState);
            double heroHp = BattleDataManager.Instance.current_HeroData.battleLastRoleData.HP;
            // The fight panel shows HP and maximum HP as whole numbers, for example "287/300".
            Assert.Equal(heroHp.ToString("0") + "/" + BattleDataManager.Instance.current_HeroData.battleLastRoleData.HPMax.ToString("0"), TextOf("battlePK/actorHero/hpBg/textHpValue"));

            Attack((1, 0), (1, 1), (1, 2));
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void ClearingTheLayerPaysCoinHealsAndLeadsToTheNextLayer()
        {
            StartBattle();
            // Before the layer is cleared, the button only prompts.
            Click("UIBattle/btnEnterNextLayer");
            Assert.Contains("当前还不能进入下一关，请先消灭怪物!", Prompts());

            Attack((0, 0), (1, 0), (2, 0), (2, 1));
            var hero = BattleDataManager.Instance.current_HeroData.battleLastRoleData;
            // HP is set low before the last fight so the heal for clearing the layer can be
            // measured.
            hero.HP = 100;
            Attack((2, 2));
            Assert.Equal(ConfigManager.Maps[1].layerCoin, BattleDataManager.Instance.coin);
            // HP must reach 100 plus layerAddHpProp of the maximum, less a 50 HP margin for blows
            // taken in that fight.
            Assert.True(hero.HP >= 100 + hero.HPMax * ConfigManager.Maps[1].layerAddHpProp - 50);
            // The button blinks, and the awards wait until it is pressed.
            Engine.Wait(0.2f);
            Image btnEnterNextLayer = Find("UIBattle/btnEnterNextLayer").GetComponent<Image>();
            // A non-white button colour shows the blink. Pressing the button restores white and
            // opens the awards.
            Assert.NotEqual(Color.white, btnEnterNextLayer.color);
            Assert.False(Shown("UIBattleSelectLayerAward"));
            Click("UIBattle/btnEnterNextLayer");
            Assert.Equal(Color.white, btnEnterNextLayer.color);
            Assert.True(Shown("UIBattleSelectLayerAward"));
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            Engine.Wait(1.5f);
            Assert.False(Shown("UIBattleSelectLayerAward"));
            Assert.Equal("第2层", TextOf("UIBattle/top/textMapLayer"));
            // The layer reached is saved in the map's player data.
            Assert.Equal(2, PlayerData.allMapLevel.GetMap(1).mapLevelLayer);
            Assert.Equal(LevelGridState.CanGo, Grid(0, 0).gridData.gridState);
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void ClearingThePlannedPathStopsAfterTheCurrentFight()
        {
            StartBattle();
            // A three-grid path shows the button that clears the planned path.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0), EnemyAt(0, 1), EnemyAt(0, 2));
            Assert.True(Shown("bottom/btnClearDragPathway"));
            Click("bottom/btnClearDragPathway");
            Assert.False(Shown("bottom/btnClearDragPathway"));
            // Ten seconds are ample: only the fight already under way, at (0,0), ends. (0,1) stays
            // open and its monster alive.
            Engine.Wait(10);
            Assert.Equal(LevelGridState.Kill, Grid(0, 0).gridData.gridState);
            Assert.Equal(LevelGridState.CanGo, Grid(0, 1).gridData.gridState);
            Assert.False(Grid(0, 1).enemyData.isDie);
        }

        [Fact]
        public void ALineOfThreeAlikePaysItsComboAwardAndKeepsStoredRevives()
        {
            StartBattle();
            // New boards (once the first board's award animation is over) until column 0 holds three
            // alike with a stat award (neither the heal nor revives); its award sits at its top, (0,3).
            Engine.Wait(3);
            // Each broadcast builds a new board. Up to 200 boards are built until the award grid
            // (0,3) holds a stat award with an attribute type from 1 to 12.
            for (int i = 0; i < 200 && !(Grid(0, 3).hasGridAward && Grid(0, 3).gridData.combineAward_Rrandom.combineAward_Config.addAttrType is > 0 and < 13); i++)
            {
                Messenger.Broadcast("Battle_EnterNextLayer");
            }
            var award = Grid(0, 3).gridData.combineAward_Rrandom;
            // After six seconds the award grid can be clicked, and it only prompts.
            Engine.Wait(6);
            Click(Grid(0, 3).transform.name);
            Assert.Contains("消灭下面全部怪物自动获得该奖励！", Prompts());

            Attack((0, 0), (0, 1));
            // Two of the three monsters killed pay no combo yet.
            Assert.DoesNotContain(Prompts(), p => p.StartsWith("组合奖励："));
            Engine.Wait(0.5f);
            // Normal speed and a revive value of 0.5 are set before the last kill, so the award's
            // effect on revives can be checked.
            Time.timeScale = 1;
            BattleDataManager.Instance.current_HeroData.battleLastRoleData.revive = 0.5;
            Attack((0, 2));
            string name = ConfigManager.Attributes[award.combineAward_Config.addAttrType].attributeName;
            // The combo prompt names the attribute of the award's type.
            Assert.Contains(Prompts(), p => p.StartsWith("组合奖励：" + name + "+"));
            Assert.Equal(0.5, BattleDataManager.Instance.current_HeroData.battleLastRoleData.revive, 4);
            // The award is recorded once in the run and removed from its grid.
            Assert.Equal(award.combineAward_Config, BattleDataManager.Instance.myCombineAwards.Single().combineAward);
            Assert.False(Grid(0, 3).hasGridAward);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MonsterStatsSwitchHidesTheGridParamsAndIsKept()
        {
            StartBattle();
            // Each monster grid shows its stats under params until the switch is pressed.
            Assert.True(Shown(EnemyAt(0, 0) + "/params"));
            Click("UIBattle/btnMonsterAttributeSwitch");
            Assert.Equal("开启", TextOf("UIBattle/btnMonsterAttributeSwitch"));
            // The choice is stored in PlayerData and holds on a new layer until it is switched
            // back.
            Assert.True(PlayerData.isMonsterAttributeSwitch);
            Assert.False(Shown(EnemyAt(0, 0) + "/params"));
            Messenger.Broadcast("Battle_EnterNextLayer");
            Assert.False(Shown(EnemyAt(0, 0) + "/params"));
            Click("UIBattle/btnMonsterAttributeSwitch");
            Assert.Equal("关闭", TextOf("UIBattle/btnMonsterAttributeSwitch"));
            Assert.True(Shown(EnemyAt(0, 0) + "/params"));
        }

        [Fact]
        public void SkillAndAttributeViewsShowTheHeroAndTheMonster()
        {
            StartBattle();
            // With the hero skill's text replaced by one that uses only {1}, the view shows that
            // argument, 0.5.
            ConfigManager.Descs["skill_1002"].cn = "昏迷{1}秒";
            Click("bottom/btnOpenSkillView");
            Assert.Equal("昏迷0.5秒", TextOf("UIBattleSkillDesc/heroSkillView/textSkillDesc"));
            Assert.Equal(ConfigManager.Heros[1].heroName, TextOf("UIBattleSkillDesc/heroSkillView/roleNameBg/textRoleName"));
            // Before any fight the monster side shows the placeholder name and no skill.
            Assert.Equal("【暂无对战怪物】", TextOf("UIBattleSkillDesc/monsterSkillView/roleNameBg/textRoleName"));
            Assert.Equal("没有技能", TextOf("UIBattleSkillDesc/monsterSkillView/textSkillDesc"));
            Assert.Equal(ConfigManager.Skills[1002].skillName, TextOf("UIBattleSkillDesc/heroSkillView/textSkillName"));
            Assert.Equal("Lv1", TextOf("UIBattleSkillDesc/heroSkillView/skillCardParent/skillCard/textSkillLv"));

            Click("UIBattleSkillDesc/view/btnOpenAttributeView");
            Assert.False(Shown("UIBattleSkillDesc"));
            Assert.Equal(ConfigManager.Heros[1].heroName, TextOf("UIBattleAttributeDesc/view/textHeroName"));
            Assert.Equal("【暂无对战怪物】", TextOf("UIBattleAttributeDesc/view/textMonsterName"));
            // The hero's attack line reads the attribute's name, a colon and the value with two
            // decimals.
            string atk = ConfigManager.Attributes[2].attributeName + ":" + BattleDataManager.Instance.current_HeroData.battleLastRoleData.atk.ToString("0.00");
            Assert.Contains(Engine.Dump().Split('\n'), l => l.StartsWith("Canvas/UIRoot/UIBattleAttributeDesc/view/heroInfoParent/") && l.EndsWith("\"" + atk + "\""));
            Click("UIBattleAttributeDesc/btnClose");

            // Once a fight starts, both views name the monster in it.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            Engine.Wait(0.5f);
            Click("bottom/btnOpenAttributeView");
            Assert.Equal(BattleActorMonster.monsterName, TextOf("UIBattleAttributeDesc/view/textMonsterName"));
            Click("UIBattleAttributeDesc/view/btnOpenSkillView");
            Assert.Equal(BattleActorMonster.monsterName, TextOf("UIBattleSkillDesc/monsterSkillView/roleNameBg/textRoleName"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void BattleSettingTogglesTheMusicAndSavesItOnClose()
        {
            StartBattle();
            Click("top/btnOpenSetting");
            Assert.Equal("开", TextOf("UIBattleSetting/bg/toggleMusicVolume"));
            // The toggle label and MusicVolume change at once.
            Click("UIBattleSetting/bg/toggleMusicVolume");
            Assert.Equal("关", TextOf("UIBattleSetting/bg/toggleMusicVolume"));
            Assert.Equal(0, SoundManager.Instance.MusicVolume);
            Click("UIBattleSetting/bg/btnClose");
            Assert.False(Shown("UIBattleSetting"));
            // After Restart the music stays off and the sound volume keeps 1, so the close saved
            // the settings.
            Restart();
            Assert.Equal(0, SoundManager.Instance.MusicVolume);
            Assert.Equal(1, SoundManager.Instance.SoundVolume);
        }

        [Fact]
        public void LootSoFarShowsWhatTheRunHasEarned()
        {
            StartBattle();
            Attack((0, 0));
            // Nine drops, one more than the slots the view starts with.
            for (int equipId = 1; equipId <= 9; equipId++)
            {
                // AddEquip puts one drop per id into the run.
                BattleDataManager.Instance.AddEquip(equipId);
            }
            Click("bottom/btnLevelAward");
            Assert.Equal("战利品", TextOf("UIBattleOverResult/bg/textTitle"));
            // During the run, the loot view shows the run's exp so far without the end title.
            Assert.Equal(BattleDataManager.Instance.GetLast_exp().ToString(), TextOf("UIBattleOverResult/bg/AssetUI/Exp/textExp"));
            Assert.False(Shown("UIBattleOverResult/bg/imgEndTitle"));
            long exp = PlayerData.exp.value;
            // Closing the view mid-run pays nothing and does not end the run.
            Click("UIBattleOverResult/bg/btnOk");
            Assert.False(Shown("UIBattleOverResult"));
            Assert.Equal(exp, PlayerData.exp.value);
            Assert.False(BattleDataManager.Instance.isEnd);

            // Shown again, it has a slot for each drop and no empty ones.
            Click("bottom/btnLevelAward");
            string slots = "Canvas/UIRoot/UIBattleOverResult/bg/Scroll View/Viewport/equipSlotParent/";
            // A line whose rest after the slot parent has no further '/' is a direct child, so
            // this counts the slots.
            Assert.Equal(9, Engine.Dump().Split('\n').Count(l => l.StartsWith(slots) && !l.Substring(slots.Length).Contains('/')));
        }

        [Fact]
        public void RetreatEndsTheRunAndCollectingPaysTheLootAndReopensTheLobby()
        {
            StartBattle();
            // Layer 1 is cleared and one monster of layer 2 killed; the run has no boss yet.
            Attack((0, 0), (1, 0), (2, 0), (2, 1), (2, 2));
            Click("UIBattle/btnEnterNextLayer");
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            Attack((0, 0));
            long exp = PlayerData.exp.value;
            long coin = PlayerData.coin.value;
            float runExp = BattleDataManager.Instance.exp;
            float runCoin = BattleDataManager.Instance.coin;

            Click("bottom/btnRetreat");
            // Retreating before any boss kill warns of 60 % pay.
            Assert.Contains("还没有击杀Boss撤退只能获得 60%冒险资源，\n确认撤退吗？", Prompts());
            Click("UIPromptBool/bg/btnConfirm");
            Engine.Wait(0.5f);
            Assert.Equal(0.6f, BattleDataManager.Instance.assetGetRate);
            // One layer passed out of bossLayers[2], the last boss layer.
            Assert.Equal("本次冒险，已通过<color=#FCCA5F>1/" + ConfigManager.Maps[1].bossLayers[2] + "</color>层", TextOf("UIBattleOverStats/bg/textMapLayerInfo"));
            Assert.Equal("本次冒险累计复活次数：<color=#FCCA5F>0</color>", TextOf("UIBattleOverStats/bg/textReviveInfo"));
            Assert.Equal("成功击破Boss数目：<color=#FCCA5F>0</color>", TextOf("UIBattleOverStats/bg/textKillBossInfo"));
            ConfigManager.Descs["skill_1002"].cn = "昏迷{1}秒";
            // The clone card is clicked and then the first card. The prompt ends with the skill
            // text, set here to the 0.5 of {1}.
            Click("UIBattleOverStats/bg/skillCardParent/skillCard(Clone)");
            Click("UIBattleOverStats/bg/skillCardParent/skillCard");
            Assert.Contains(Prompts(), p => p.EndsWith("<size=26>昏迷0.5秒</size>"));

            Click("UIBattleOverStats/bg/btnOpenOverAward");
            Assert.True(Shown("UIBattleOverResult/bg/imgEndTitle"));
            Assert.Equal("还没有击杀过Boss只能获得60%冒险资源", TextOf("UIBattleOverResult/bg/textPrompt"));
            Click("UIBattleOverResult/bg/btnOk");
            // Pay is truncated to whole numbers. A run exp of 55 pays (int)33.0 = 33.
            Assert.Equal(exp + (int)(runExp * 0.6f), PlayerData.exp.value);
            Assert.Equal(coin + (int)(runCoin * 0.6f), PlayerData.coin.value);
            Transform uiRoot = Engine.Find("UIRoot").transform;
            Assert.Equal("UIMain", uiRoot.GetChild(uiRoot.childCount - 1).name);
            Assert.False(Shown("UIBattle"));
            // The lobby is on top again and the time scale is back to 1 after the run's x4.
            Assert.Equal(1, Time.timeScale);

            // A second run from the same lobby starts afresh on layer 1, and a third after it.
            Click("center/btnStartGame");
            Engine.Wait(3);
            Assert.Equal("第1层", TextOf("UIBattle/top/textMapLayer"));
            Attack((0, 0));
            Assert.Equal(ConfigManager.Maps[1].monsterExp, BattleDataManager.Instance.exp);
            Click("bottom/btnRetreat");
            Click("UIPromptBool/bg/btnConfirm");
            Engine.Wait(0.5f);
            Click("UIBattleOverStats/bg/btnOpenOverAward");
            Click("UIBattleOverResult/bg/btnOk");
            Click("center/btnStartGame");
            Engine.Wait(3);
            Assert.Equal("第1层", TextOf("UIBattle/top/textMapLayer"));
            Assert.Empty(Engine.Errors);

            long saved = PlayerData.exp.value;
            // Restart reloads the saved player data. The exp paid and a best layer of 1 must
            // survive it.
            Restart();
            Assert.Equal(saved, PlayerData.exp.value);
            Assert.Equal(1, PlayerData.allMapLevel.GetMap(1).succeedMaxLayer);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EachHeroStartsABattleAndUsesItsInbornSkill()
        {
            for (int heroId = 1; heroId <= 5; heroId++)
            {
                // Each hero gets a fresh engine and log, so the log check sees only that hero's
                // battle.
                Engine.Reset();
                Debug.Logs.Clear();
                StartBattle(heroId);
                PlayerData.allHero.AddHero(heroId);
                Attack((0, 0));
                string skill = ConfigManager.Skills[ConfigManager.Heros[heroId].inbornSkills[0]].skillName;
                // The hero's first inborn skill is logged by name in 【】 during the fight.
                Assert.Contains(Debug.Logs, l => l.Contains("【" + skill + "】"));
                Assert.Empty(Engine.Errors);
            }
        }
    
        [Fact]
        public void BeatingALayerThreeBossCountsInTheSummaryAndARetreatPaysInFull()
        {
            StartBattle();
            // Straight to layer 3 (once the first board's award animation is over), as
            // BattleGridsManager.TestJumpToLayer does.
            Engine.Wait(3);
            // Sets the layer to 3 and broadcasts the next-layer message; the board built is layer
            // 3.
            BattleDataManager.Instance.currentMapLayer.mapLevelLayer = 3;
            Messenger.Broadcast("Battle_EnterNextLayer");
            var boss = Grid(3, 3).gridData.bossData;
            // The layer-3 boss is one of the map's small bosses, and it opens once the five
            // ordinary grids are cleared.
            Assert.Contains(boss.bossConfig.bossId, ConfigManager.Maps[1].smallBossIds);
            Attack((0, 0), (1, 0), (2, 0), (2, 1), (2, 2));
            Assert.Equal(LevelGridState.CanGo, Grid(3, 3).gridData.gridState);
            float coin = BattleDataManager.Instance.coin;
            Attack((3, 3));
            Assert.Equal(1, BattleDataManager.Instance.clearBossCount);
            // The boss kill counts and pays the first bossCoin entry.
            Assert.Equal(coin + ConfigManager.Maps[1].bossCoin[0], BattleDataManager.Instance.coin);
            float runExp = BattleDataManager.Instance.exp;

            Click("bottom/btnRetreat");
            // Retreating after a boss kill pays 100 %.
            Assert.Contains("击杀过boss撤退能获得100%冒险资源，\n确认撤退吗？", Prompts());
            Click("UIPromptBool/bg/btnConfirm");
            Engine.Wait(0.5f);
            Assert.Equal(1f, BattleDataManager.Instance.assetGetRate);
            Assert.Equal("成功击破Boss数目：<color=#FCCA5F>1</color>", TextOf("UIBattleOverStats/bg/textKillBossInfo"));
            long exp = PlayerData.exp.value;
            Click("UIBattleOverStats/bg/btnOpenOverAward");
            int loot = BattleDataManager.Instance.last_battleGetEquips.equips.Count + 1;
            // The result screen shows one more equipBaseUI than the equips paid.
            Assert.Equal(loot, Engine.Dump().Split('\n').Count(l => l.StartsWith("Canvas/UIRoot/UIBattleOverResult/") && l.Contains("/equipPointOffset/equipBaseUI(Clone)  ")));
            Click("UIBattleOverResult/bg/btnOk");
            // Full pay adds the run exp truncated to a whole number.
            Assert.Equal(exp + (long)runExp, PlayerData.exp.value);
            Assert.Equal(ConfigManager.Maps[1].bossStone[0], PlayerData.allItems.items.Single(i => i.itemID == 1).itemCount);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ADeadHeroWhoDeclinesTheAdRevivePaysThirtyPercent()
        {
            StartBattle();
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            var hero = BattleDataManager.Instance.current_HeroData;
            // At 1 HP with no dodge or lifesteal, the hero dies at the monster's next hit.
            hero.battleLastRoleData.HP = 1;
            hero.battleLastRoleData.dodge = 0;
            hero.battleLastRoleData.suckBlood = 0;
            for (int i = 0; i < 100 && !hero.isDie; i++)
            {
                Engine.Wait(0.1f);
            }
            Engine.Wait(0.1f);
            Assert.Contains("观看广告可以满血复活，\n是否复活？", Prompts());
            // While the ad revive prompt is open, retreating warns of 30 % pay. Cancelling keeps
            // the run going.
            Click("bottom/btnRetreat");
            Assert.Contains("英雄阵亡收益只有30%，\n确认撤退吗？", Prompts());
            Click("UIPromptBool/bg/btnCancel");

            // Declining the ad revive ends the run at 30 %.
            Click("UIPromptAD/bg/btnCancel");
            Engine.Wait(1);
            Assert.Equal(0.3f, BattleDataManager.Instance.assetGetRate);
            Click("UIBattleOverStats/bg/btnOpenOverAward");
            Assert.Equal("英雄阵亡只有30%冒险资源", TextOf("UIBattleOverResult/bg/textPrompt"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DamageFollowsCritDodgeDefenceLifestealAndReflect()
        {
            StartBattle();
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            var actorMonster = AssetManager.Instance.GetUI<UIBattle>().GetComponentInChildren<BattlePlayPK>().actorMonster;
            var heroData = BattleDataManager.Instance.current_HeroData;
            var monsterData = BattleDataManager.Instance.current_MonsterData;
            BaseRoleData hero = heroData.battleLastRoleData;
            BaseRoleData monster = monsterData.lastEnemyData;
            // Crit, bonus damage and dodge are zeroed so the first hit follows only defence,
            // reflect and lifesteal.
            hero.atk = 100; hero.crit = 0; hero.addDamage = 0; hero.suckBlood = 20; hero.HP = 300;
            monster.def = 100; monster.dodge = 0; monster.reduceDamage = 0; monster.reflect = 50; monster.HP = monster.HPMax = 10000;

            // 100 against defence 100 is 50; reflect 50 % sends 25 back, lifesteal 20 % heals 10.
            BeHurtInfo hit = actorMonster.BeHurt(heroData);
            Assert.Equal(50, hit.lastDamage, 3);
            Assert.Equal(9950, monster.HP, 3);
            Assert.Equal(300 - 25 + 10, hero.HP, 3);

            // Crit 150 always crits at 2.5 times.
            hero.crit = 150;
            hit = monsterData.BeHurt(heroData);
            Assert.True(hit.isCrit);
            Assert.Equal(125, hit.lastDamage, 3);

            // A dodge of 1e9 makes every hit miss, so the hit does no damage.
            monster.dodge = 1e9;
            hit = monsterData.BeHurt(heroData);
            Assert.True(hit.isDodge);
            Assert.Equal(0, hit.lastDamage);

            // An invincible monster takes no skill damage either.
            double hp = monster.HP;
            monsterData.enemyStatusDatas.AddStatus(RoleStatusType.Invincibility, 10);
            actorMonster.BeHurtSkillDamage(heroData, 100);
            Assert.Equal(hp, monster.HP);

            // The hero's side: defence, then the attacker's bonus less the reduction, at least 1.
            monster.atk = 60; monster.crit = 0; monster.addDamage = 5;
            hero.def = 50; hero.dodge = 0; hero.reduceDamage = 10; hero.reflect = 10; hero.HP = 300;
            hit = heroData.BeHurt(monsterData);
            Assert.Equal(35, hit.lastDamage, 3);
            Assert.Equal(3.5, hit.reflectDamage, 3);
            Assert.Equal(265, hero.HP, 3);
            // However large the reduction, a hit still does 1.
            hero.reduceDamage = 1000;
            Assert.Equal(1, heroData.BeHurt(monsterData).lastDamage);
        }

        private static BattlePlayPK PK => AssetManager.Instance.GetUI<UIBattle>().GetComponentInChildren<BattlePlayPK>();

        /// <summary>The skill shots on their way that show the name given.</summary>
        private static int Shots(string skillName) => Engine.Dump().Split('\n').Count(l => l.EndsWith("  \"" + skillName + "\""));

        /// <summary>Makes a skill of the table once-only and sure to fire, under the condition given.</summary>
        private static string OnceOnly(int skillId, params float[] condition)
        {
            // Changes the shared skill table entry itself, so every use of the skill in this run
            // sees once = 1 and prob = 1.
            Configs.Skill skill = ConfigManager.Skills[skillId];
            skill.once = 1;
            skill.prob = 1;
            if (condition.Length > 0)
            {
                skill.condition = condition;
            }
            return skill.skillName;
        }

        [Fact]
        public void TheHerosOnceOnlySkillsFireOnceAndOnlyWhenTheirConditionHolds()
        {
            StartBattle();
            // Normal speed, so the shots are still on their way when counted.
            Time.timeScale = 1;
            // 103 above half HP, 104 on a hit, 105 on a dodge, and a 102 buff below 30 % HP.
            string above = OnceOnly(915, 103, 0, 0.5f), onHit = OnceOnly(917), onDodge = OnceOnly(918), below = OnceOnly(914);
            foreach (int id in new[] { 915, 917, 918, 914 })
            {
                BattleSkillDatas.InstHeroSkill.AddLevelsSkill(id, 1);
            }
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            var heroData = BattleDataManager.Instance.current_HeroData;
            var monsterData = BattleDataManager.Instance.current_MonsterData;
            BaseRoleData hero = heroData.battleLastRoleData;
            // With this much HP the monster survives, and with no dodge every hero hit lands.
            monsterData.lastEnemyData.HP = 1e6;
            monsterData.lastEnemyData.dodge = 0;

            // Two hits on the hero above half HP fire 915 once only. Two hero hits fire 917 once,
            // and two dodged hits fire 918 once.
            PK.actorHero.BeHurt(monsterData);
            PK.actorHero.BeHurt(monsterData);
            Assert.Equal(1, Shots(above));
            PK.actorMonster.BeHurt(heroData);
            PK.actorMonster.BeHurt(heroData);
            Assert.Equal(1, Shots(onHit));
            hero.dodge = 1e9;
            heroData.BeHurt(monsterData);
            heroData.BeHurt(monsterData);
            Assert.Equal(1, Shots(onDodge));

            // The buff found full HP when the fight began, and still comes below 30 %.
            double atk = hero.atk;
            // Taking 80 % of the maximum from full HP leaves 20 %, below 914's 30 %. Attack then
            // grows by effect[2] at level 1's rate.
            PK.actorHero.AddHp(-hero.HPMax * 0.8);
            Assert.Equal(atk * (1 + ConfigManager.Skills[914].effect[2] * ConfigManager.SkillLvs[1].skillEffectRate), hero.atk, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AMonstersOnceOnlySkillsFireOnceAndOnlyWhenTheirConditionHolds()
        {
            StartBattle();
            Time.timeScale = 1;
            string above = OnceOnly(915, 103, 0, 0.5f), onHit = OnceOnly(2201), onDodge = OnceOnly(2203);
            OnceOnly(2104);
            // The monster's skills are given after the drag, to the boss skill data of the fight
            // now under way.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            foreach (int id in new[] { 915, 2201, 2203, 2104 })
            {
                BattleActorMonster.bossSkillDatas.AddLevelsSkill(id, 1);
            }
            var heroData = BattleDataManager.Instance.current_HeroData;
            BaseRoleData monster = BattleDataManager.Instance.current_MonsterData.lastEnemyData;
            // Hero attack 1 keeps the monster alive through the hits below.
            heroData.battleLastRoleData.atk = 1;
            // The opening skills run 0.1 s into the fight, at full HP.
            Engine.Wait(0.2f);
            Assert.Equal(1, Shots(above));

            PK.actorMonster.BeHurt(heroData);
            PK.actorMonster.BeHurt(heroData);
            Assert.Equal(1, Shots(above));
            Assert.Equal(1, Shots(onHit));
            // A dodge of 1e9 makes the monster dodge every hit, firing 2203 once.
            monster.dodge = 1e9;
            PK.actorMonster.BeHurt(heroData);
            PK.actorMonster.BeHurt(heroData);
            Assert.Equal(1, Shots(onDodge));

            // The buff (2104) found full HP at the start, and still comes below half.
            double atk = monster.atk;
            // At 20 % of its maximum HP, the next hit fires 2104's buff, so attack rises.
            monster.HP = monster.HPMax * 0.2;
            PK.actorMonster.BeHurt(heroData);
            Assert.True(monster.atk > atk);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AFractionOfAnEquipIsPaidWithThatChanceOnce()
        {
            StartGame();
            // Two copies of one equip and one of another at 50 %: one certain, a second half the time.
            var run = BattleDataManager.CreateNewData();
            run.AddEquip(5);
            run.AddEquip(5);
            run.AddEquip(9);
            run.assetGetRate = 0.5f;
            // Three equips at 0.5 average 1.5 paid; the range allows ±0.1.
            Assert.InRange(MeanEquipsPaid(run), 1.4, 1.6);

            // One copy each of two equips at 25 %: half an equip, whichever comes first.
            run = BattleDataManager.CreateNewData();
            run.AddEquip(9);
            run.AddEquip(5);
            run.assetGetRate = 0.25f;
            // Two equips at 0.25 average 0.5.
            Assert.InRange(MeanEquipsPaid(run), 0.4, 0.6);
        }

        private static double MeanEquipsPaid(BattleDataManager run)
        {
            int paid = 0;
            for (int i = 0; i < 1000; i++)
            {
                // Each call draws the paid equips afresh into last_battleGetEquips. The mean of
                // equipCount is taken over 1000 draws.
                run.UpdateLastEquipAndItems();
                paid += run.last_battleGetEquips.equips.Sum(e => e.equipCount);
            }
            return paid / 1000.0;
        }

        [Fact]
        public void ANewPathDraggedAsTheHeroMovesOnWaitsForItsFirstFight()
        {
            StartBattle();
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0), EnemyAt(0, 1), EnemyAt(0, 2));
            for (int i = 0; i < 600 && Grid(0, 0).gridData.gridState != LevelGridState.Kill; i++)
            {
                // Steps one frame at a time, so the new drag lands right after the kill while the
                // hero moves on.
                Engine.Step();
            }
            // Within the second the hero takes to move on, a new path replaces the old one.
            Engine.Drag("imgPlayerHero", EnemyAt(1, 0), EnemyAt(1, 1));
            Engine.Wait(0.5f);
            // Half a second later the fight is with (1,0), the first grid of the new path.
            Assert.Same(Grid(1, 0).enemyData, BattleDataManager.Instance.current_MonsterData);
            Attack((1, 0), (1, 1));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void APathMustStartOnAnOpenGridStepOnAndAvoidClearedGrids()
        {
            StartBattle();
            // A path starting on (0,1), which is not open, is refused. A path jumping from (0,0)
            // to (0,2) is refused as well, and no fight starts.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 1), EnemyAt(0, 2));
            Assert.Contains("预设路径错误！", Prompts());
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0), EnemyAt(0, 2));
            Assert.Equal(2, Prompts().Count(p => p == "预设路径错误！"));
            Assert.Null(BattleDataManager.Instance.current_MonsterData);

            Attack((0, 0), (0, 1));
            // A path may not end on a cleared grid, and (1,1) stays open.
            Engine.Drag("imgPlayerHero", EnemyAt(1, 1), Grid(0, 1).transform.name);
            Assert.Contains("不能走已通过区域！", Prompts());
            Assert.Equal(LevelGridState.CanGo, Grid(1, 1).gridData.gridState);
        }

        [Fact]
        public void ComboAwardsMarkEveryLineOfThreeAlike()
        {
            StartGame();
            // Sets map 1 on a fresh run so the layers below draw its monsters.
            BattleDataManager.CreateNewData().Set_mapConfig(ConfigManager.Maps[1]);
            for (int n = 0; n < 50; n++)
            {
                var layer = new BattleMapLayerData();
                // Each of 50 random layers is checked: every line of three monsters, one way and
                // the other, has its award grid at index 3 of that line.
                layer.InitEnemyDatas(1);
                for (int line = 0; line < 3; line++)
                {
                    AssertAwards(Enumerable.Range(0, 3).Select(i => layer.gridDatas[line, i].enemyData.monsterConfig), layer.gridDatas[line, 3]);
                    AssertAwards(Enumerable.Range(0, 3).Select(i => layer.gridDatas[i, line].enemyData.monsterConfig), layer.gridDatas[3, line]);
                }
            }
        }

        private static void AssertAwards(System.Collections.Generic.IEnumerable<Configs.Monster> line, BattleMapGridData awardGrid)
        {
            var monsters = line.ToList();
            var expected = new System.Collections.Generic.List<int>();
            // For each value i from 1 to 3, ids are added by group: colour gives i, shape gives 3
            // + i and type gives 6 + i. The order matters to Assert.Equal: all type 1 and all
            // colour 2 give [7, 2].
            for (int i = 1; i <= 3; i++)
            {
                if (monsters.All(m => m.color == i)) expected.Add(i);
                if (monsters.All(m => m.shape == i)) expected.Add(3 + i);
                if (monsters.All(m => m.type == i)) expected.Add(6 + i);
            }
            Assert.Equal(expected, awardGrid.combineAwards.Select(a => a.combineId));
            // The random award exists exactly when the line has at least one combo.
            Assert.Equal(expected.Count > 0, awardGrid.combineAward_Rrandom != null);
        }

        [Fact]
        public void MonstersGrowWithTheLayerAndBossesWithTheirBossLayer()
        {
            StartGame();
            BattleDataManager.CreateNewData().Set_mapConfig(ConfigManager.Maps[1]);
            Configs.Monster config = ConfigManager.Monsters[1];
            // On layer 1 a monster has its initial HP, and at full HP.
            BaseRoleData layer1 = LevelEnemyData.CreateNewMonsterData(1, 1).lastEnemyData;
            Assert.Equal(config.initAttributes[0], layer1.HPMax, 3);
            Assert.Equal(layer1.HPMax, layer1.HP, 3);
            // Layer 4: three layer steps and one boss step (bossLayers[0] = 3).
            BaseRoleData layer4 = LevelEnemyData.CreateNewMonsterData(1, 4).lastEnemyData;
            Assert.Equal(config.initAttributes[0] + 3 * config.layerGrowthAttributes[0] + config.bossNumGrowthAttributes[0], layer4.HPMax, 3);
            Assert.Equal(config.initAttributes[1] + 3 * config.layerGrowthAttributes[1] + config.bossNumGrowthAttributes[1], layer4.atk, 3);

            Configs.Boss boss = ConfigManager.Bosss[1];
            // From 3 to 6 in the second argument, the boss gains one bossNumGrowthAttributes step.
            Assert.Equal(boss.initAttributes[0], LevelBossData.CreateNewBossData(boss, 3, 3).lastEnemyData.HPMax, 3);
            Assert.Equal(boss.initAttributes[0] + boss.bossNumGrowthAttributes[0], LevelBossData.CreateNewBossData(boss, 6, 3).lastEnemyData.HPMax, 3);

            // Map 2 multiplies the attributes by its monsterAttrRate.
            BattleDataManager.Instance.Set_mapConfig(ConfigManager.Maps[2]);
            Assert.Equal(config.initAttributes[0] * ConfigManager.Maps[2].monsterAttrRate, LevelEnemyData.CreateNewMonsterData(1, 1).lastEnemyData.HPMax, 3);
        }
    }
}
