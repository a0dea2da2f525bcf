/*
 * Plays battles on the host and checks the choices a run offers and what each choice changes. It
 * covers the awards after a cleared layer, boss loot and skill offers, ad re-rolls, auto battle,
 * battle speed with its daily ad counts, and revives. Each test starts a run from BattleTest, then
 * acts through UI paths with Click, Engine.Drag and Engine.Wait. It reads the shown text back from
 * Engine.Dump through Cards and ParseAward. Several tests first set player data, hero stats,
 * static close handlers or the runtime mode directly, so the step under check runs from a known
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Layer awards, skill picks, auto battle, battle speed and revive.
    /// </summary>
    public class BattlePickTests : BattleTest
    {
        // The seven layer awards by name: attribute index and whether the value is a percent.
        private static readonly Dictionary<string, (int type, bool isRate)> layerAwards = new Dictionary<string, (int, bool)>
        {
            { "HP上限", (1, true) }, { "攻击", (2, true) }, { "攻速", (3, true) }, { "防御", (4, false) },
            { "暴击", (5, false) }, { "闪避", (6, false) }, { "复活次数", (13, false) },
        };

        private static HeroBattleData Hero => BattleDataManager.Instance.current_HeroData;

        /// <summary>
        /// Fights along the five grids (0,0), (1,0), (2,0), (2,1), (2,2). As the tests below use
        /// it, this clears the layer so that btnEnterNextLayer opens the award screen.
        /// </summary>
        private static void ClearLayer() => Attack((0, 0), (1, 0), (2, 0), (2, 1), (2, 2));

        private static void WaitFor(string path, bool shown = true)
        {
            // Polls up to 300 times at 0.1 s, which is at most 30 s on the host clock. The final
            // assert turns a timeout into a failure instead of a hang.
            for (int i = 0; i < 300 && Shown(path) != shown; i++)
            {
                Engine.Wait(0.1f);
            }
            Assert.Equal(shown, Shown(path));
        }

        /// <summary>The texts of the shown cards of a pick screen.</summary>
        private static string[] Cards(string screen)
        {
            // Keeps dump lines under the screen's skillLayout that hold a textSkill_Info text. It
            // takes the text after the first quote, drops the closing quote and turns escaped "\n"
            // into real newlines. So a line ending textSkill_Info  "【攻击】\n+9.87%" yields "【攻击】", a
            // newline and "+9.87%".
            return Engine.Dump().Split('\n')
                .Where(l => l.StartsWith("Canvas/UIRoot/" + screen + "/bg/skillLayout/") && l.Contains("/textSkill_Info  \""))
                .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"').Replace("\\n", "\n"))
                .ToArray();
        }

        /// <summary>A layer award card's name and value, e.g. "【攻击】\n+9.87%".</summary>
        private static (string name, float value) ParseAward(string card)
        {
            // Group 1 is the name, group 2 the number and group 3 an optional percent sign.
            // "【防御】\n+12" gives ("防御", 12).
            Match m = Regex.Match(card, @"^【(.+)】\n\+([0-9.]+)(%?)$");
            Assert.True(m.Success, card);
            // A name missing from layerAwards throws here. A percent sign must appear exactly when
            // the table marks the award as a rate.
            Assert.Equal(layerAwards[m.Groups[1].Value].isRate, m.Groups[3].Value == "%");
            return (m.Groups[1].Value, float.Parse(m.Groups[2].Value));
        }

        /// <summary>Kills the hero in a fight with the first monster.</summary>
        private static void DieInAFight()
        {
            // Starting a fight with the first monster makes current_MonsterData point at it, so
            // its stats can be set.
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
            BaseRoleData monster = BattleDataManager.Instance.current_MonsterData.lastEnemyData;
            // The monster cannot die, and at 1 HP with no dodge or lifesteal the hero falls to its
            // next hit.
            monster.HP = monster.HPMax = 100000;
            Hero.battleLastRoleData.HP = 1;
            Hero.battleLastRoleData.dodge = 0;
            Hero.battleLastRoleData.suckBlood = 0;
            // The loop also stops once a revive is counted, because a stored revive can bring the
            // hero back before isDie is seen true. The extra 0.1 s lets what follows the death
            // appear.
            for (int i = 0; i < 100 && !Hero.isDie && BattleDataManager.Instance.heroReviveCount == 0; i++)
            {
                Engine.Wait(0.05f);
            }
            Engine.Wait(0.1f);
        }

        [Fact]
        public void AClearedLayerOffersThreeAwardsAndThePickRaisesItsAttribute()
        {
            StartBattle();
            ClearLayer();
            Click("UIBattle/btnEnterNextLayer");
            string[] cards = Cards("UIBattleSelectLayerAward");
            Assert.Equal(3, cards.Length);
            Assert.Equal(3, cards.Select(c => ParseAward(c).name).Distinct().Count());

            // The first card's name picks the attribute index and the table it lands in. A rate
            // goes into levelGetRoleDataRatio and a flat value into levelGetRoleData. Revives
            // (index 13) are read from battleLastRoleData.revive instead.
            var (name, value) = ParseAward(cards[0]);
            var (type, isRate) = layerAwards[name];
            BaseRoleData table = isRate ? Hero.levelGetRoleDataRatio : Hero.levelGetRoleData;
            double before = type == 13 ? Hero.battleLastRoleData.revive : table[type];
            double stat = Hero.battleLastRoleData[type];
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            double after = type == 13 ? Hero.battleLastRoleData.revive : table[type];
            // Rates are shown as percents, so a card reading +9.87% must add 0.0987 to the table.
            // A flat card adds its number as shown.
            Assert.Equal(isRate ? value / 100 : value, after - before, 4);
            // The stat actually used in battle must also rise, not only the award table.
            Assert.True(Hero.battleLastRoleData[type] > stat);

            Assert.False(Shown("UIBattleSelectLayerAward"));
            // The next layer takes time to load. After it, the layer text reads layer 2 and the
            // start grid is open again.
            Engine.Wait(1.5f);
            Assert.Equal("第2层", TextOf("UIBattle/top/textMapLayer"));
            Assert.Equal(LevelGridState.CanGo, Grid(0, 0).gridData.gridState);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheAwardRollDrawsThreeOfTheSevenInTheMapsRangeAndARevivePickIsKept()
        {
            StartBattle();
            // The static close handler is cleared, so the screens opened by hand below and the
            // revive pick at the end run no leftover handler.
            UIBattleSelectLayerAward.onClose = null;
            // [min, max] of the random award values for map 1.
            float[] range = ConfigManager.Maps[1].layerAddRandAttr;
            var seen = new HashSet<string>();
            // Each open re-rolls the three cards. It keeps rolling, up to 40 times, until all
            // seven awards have been seen and the screen now shown holds a revive card, which the
            // end of the test picks.
            for (int roll = 0; roll < 40 && (seen.Count < 7 || !Cards("UIBattleSelectLayerAward").Any(c => c.StartsWith("【复活次数】"))); roll++)
            {
                AssetManager.Instance.Open<UIBattleSelectLayerAward>();
                var awards = Cards("UIBattleSelectLayerAward").Select(ParseAward).ToList();
                Assert.Equal(3, awards.Select(a => a.name).Distinct().Count());
                foreach (var (name, value) in awards)
                {
                    // Revive values are the map range divided by 20. With a range of [5, 10], a
                    // revive card must read between 0.25 and 0.5.
                    float scale = name == "复活次数" ? 20 : 1;
                    Assert.InRange(value, range[0] / scale, range[1] / scale);
                    seen.Add(name);
                }
            }
            Assert.Equal(7, seen.Count);

            // A revive award adds to the revives the hero holds.
            Hero.battleLastRoleData.revive = 0.5;
            // The line's path up to /textSkill_Info is the card itself, and its btnSelectGet child
            // picks that card.
            string card = Engine.Dump().Split('\n').First(l => l.Contains("/textSkill_Info  \"【复活次数】"));
            float revive = ParseAward(card.Substring(card.IndexOf('"') + 1).TrimEnd('"').Replace("\\n", "\n")).value;
            Click(card.Substring(0, card.IndexOf("/textSkill_Info")) + "/btnSelectGet");
            Assert.Equal(0.5 + revive, Hero.battleLastRoleData.revive, 4);
            // The mini panel shows the total with two decimals.
            Assert.Equal((0.5 + revive).ToString("0.00"), TextOf("heroMiniParam/ParentLayout/item (4)/textAttribute_Revive"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheAdReRollOffersThreeNewAwardsCountsTheAdAndStopsTheAutoPick()
        {
            StartBattle();
            // An auto ad already counted today lets btnAuto start auto battle without the ad
            // prompt.
            PlayerData.battleAD.battleAuto_AdCount = 1;
            Click("bottom/btnAuto");
            WaitFor("UIBattleSelectLayerAward");
            // autoCD is the countdown to the automatic pick.
            Assert.True(Shown("UIBattleSelectLayerAward/bg/autoCD"));
            string[] cards = Cards("UIBattleSelectLayerAward");
            Click("UIBattleSelectLayerAward/bg/btnADRandom");
            Engine.Wait(0.2f);
            // lookAdCount counts the ad views made.
            Assert.Equal(1, PlayerData.lookAdCount);
            string[] rerolled = Cards("UIBattleSelectLayerAward");
            Assert.Equal(3, rerolled.Select(c => ParseAward(c).name).Distinct().Count());
            // Three distinct awards that differ from the first roll.
            Assert.NotEqual(cards, rerolled);
            // The re-roll stops the countdown. After 4 s the cards are the same, so no automatic
            // pick was made.
            Assert.False(Shown("UIBattleSelectLayerAward/bg/autoCD"));
            Engine.Wait(4);
            Assert.Equal(rerolled, Cards("UIBattleSelectLayerAward"));

            // The hand pick still leads to layer 2.
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            Engine.Wait(1.5f);
            Assert.Equal("第2层", TextOf("UIBattle/top/textMapLayer"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABossPaysItsLootAndOffersSkillsToLearnThenTheNextLayer()
        {
            // Layer 3 of map 1 holds a boss at (3,3).
            StartBattleOnLayer(3);
            ClearLayer();
            var run = BattleDataManager.Instance;
            // The run's totals are read after the ordinary monsters, so the deltas below come from
            // the boss fight alone.
            float exp = run.exp, coin = run.coin, diamond = run.diamond;
            Attack((3, 3));
            // The boss fight pays monsterExp plus the first bossExp entry. Coin, diamonds and
            // stones use the first entry of their boss tables.
            Assert.Equal(exp + ConfigManager.Maps[1].monsterExp + ConfigManager.Maps[1].bossExp[0], run.exp);
            Assert.Equal(coin + ConfigManager.Maps[1].bossCoin[0], run.coin);
            Assert.Equal(diamond + ConfigManager.Maps[1].bossDiamond[0], run.diamond);
            // Single fails unless exactly one item with id 1 was gained.
            Assert.Equal(ConfigManager.Maps[1].bossStone[0], run.battleGetItems.items.Single(i => i.itemID == 1).itemCount);
            // Every dropped equip is one of the map's small-boss equips.
            Assert.All(run.battleGetEquips.equips, e => Assert.Contains(e.equipID, ConfigManager.Maps[1].smallBossEquipIds));

            WaitFor("UIBattleSelectSkill");
            // The debug list stays hidden outside Debug mode.
            Assert.False(Shown("UIBattleSelectSkill/debugSkillParent"));
            string[] cards = Cards("UIBattleSelectSkill");
            Assert.Equal(3, cards.Length);
            // Each card must match exactly one skill of the map's awardRandSkills by its described
            // text. Single throws on no match or on two.
            var offered = ConfigManager.Maps[1].awardRandSkills.Select(id => ConfigManager.Skills[id]).ToList();
            Assert.Equal(3, cards.Select(c => offered.Single(s => Describe(s) == c)).Distinct().Count());

            // The ad re-roll offers three others.
            Click("UIBattleSelectSkill/bg/btnADRandomSkills");
            Engine.Wait(0.2f);
            Assert.Equal(1, PlayerData.lookAdCount);
            string[] rerolled = Cards("UIBattleSelectSkill");
            Assert.NotEqual(cards, rerolled);
            Assert.Equal(3, rerolled.Select(c => offered.Single(s => Describe(s) == c)).Distinct().Count());
            // The first card after the re-roll is the one picked below.
            Configs.Skill first = offered.Single(s => Describe(s) == rerolled[0]);

            Click("UIBattleSelectSkill/bg/skillLayout/skillItem/btnSelectGet");
            Assert.False(Shown("UIBattleSelectSkill"));
            Assert.Equal(1, BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(first.skillId).skill_Lv);
            // After the skill pick, the layer award waits for btnEnterNextLayer, which then leads
            // to layer 4.
            Assert.False(Shown("UIBattleSelectLayerAward"));
            Click("UIBattle/btnEnterNextLayer");
            Assert.True(Shown("UIBattleSelectLayerAward"));
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            Engine.Wait(1.5f);
            Assert.Equal("第4层", TextOf("UIBattle/top/textMapLayer"));
            Assert.Empty(Engine.Errors);
        }

        /// <summary>A skill card as a not yet learned skill shows it.</summary>
        private static string Describe(Configs.Skill skill)
        {
            // When effect[1] is 1, effect[2] is shown as it is; otherwise it is scaled to a
            // percent, so 0.05 shows as 5.
            float effect = skill.effect[1] == 1 ? skill.effect[2] : skill.effect[2] * 100;
            var args = new List<string> { effect.ToString() };
            // A status of two or more entries adds status[1] as the second format argument, {1}.
            if (skill.status != null && skill.status.Length >= 2)
            {
                args.Add(skill.status[1].ToString());
            }
            // The chinese template of the skill's desc key gets the effect as {0}.
            return string.Format(ConfigManager.Descs[skill.desc].cn, args.ToArray());
        }

        [Fact]
        public void SkillOffersLeaveOutMaxedSkillsAndShowTheNextLevelOfOwnedOnes()
        {
            StartBattle();
            // The static close handler is cleared, so the screens opened by hand here run no
            // leftover handler.
            UIBattleSelectSkill.onClose = null;
            int max = BattleDataManager.Instance.skillMaxLv;
            // Every offer skill but 904 and 905 is raised to the maximum level, so it must no
            // longer be offered. 904 is owned at level 1 and 905 is not owned.
            foreach (int id in ConfigManager.Maps[1].awardRandSkills.Where(id => id != 904 && id != 905))
            {
                BattleSkillDatas.InstHeroSkill.AddLevelsSkill(id, max);
            }
            BattleSkillDatas.InstHeroSkill.AddLevelsSkill(904, 1);

            // In Debug mode every common skill is offered too, under debugSkillParent.
            GameSettings.Instance.Mode = RuntimeMode.Debug;
            // The mode goes back to Release in finally, so the screens opened later see Release
            // even if this open throws.
            try
            {
                AssetManager.Instance.Open<UIBattleSelectSkill>();
            }
            finally
            {
                GameSettings.Instance.Mode = RuntimeMode.Release;
            }
            // Common skills are those with neither a boss nor a hero id. The debug list has one
            // child for each.
            var common = ConfigManager.Skills.Values.Where(s => s.bossId == 0 && s.heroId == 0).ToList();
            Assert.Equal(common.Count, Find("debugSkillParent").transform.childCount);
            // A debug item's text ends with the skill name followed by its id and a newline. The
            // item's path is the part before /text.
            string item = Engine.Dump().Split('\n').First(l => l.EndsWith("\"" + ConfigManager.Skills[915].skillName + "915\\n\""));
            Click(item.Substring(0, item.IndexOf("/text")));
            Assert.Equal(1, BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(915).skill_Lv);
            Assert.False(Shown("UIBattleSelectSkill"));

            // Opened again in Release mode, it can only offer 904 and 905.
            AssetManager.Instance.Open<UIBattleSelectSkill>();
            float rate = ConfigManager.SkillLvs[2].skillEffectRate;
            // An owned skill shows its value and the value at the next level, which is scaled by
            // level 2's skillEffectRate. With a rate of 1.5 the card reads 防御+10=>15.
            string owned = "防御+" + "10=>" + (10 * rate);
            // Both sides are sorted because the card order is not fixed.
            Assert.Equal(new[] { owned, Describe(ConfigManager.Skills[905]) }.OrderBy(c => c), Cards("UIBattleSelectSkill").OrderBy(c => c));

            // Picking it levels it; the revives the hero holds are kept. The heals and the other
            // conditions' skills held are not applied again: only 902 of the rest raises attack.
            Hero.battleLastRoleData.revive = 0.5;
            Hero.battleLastRoleData.HP = 100;
            string card = Engine.Dump().Split('\n').First(l => l.EndsWith("\"" + owned + "\""));
            Click(card.Substring(0, card.IndexOf("/textSkill_Info")) + "/btnSelectGet");
            Assert.Equal(2, BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(904).skill_Lv);
            Assert.Equal(0.5, Hero.battleLastRoleData.revive, 4);
            Assert.Equal(100, Hero.battleLastRoleData.HP, 4);
            // Raising 904 leaves the flat attack bonus at 0. The rate bonus equals 902's effect at
            // the maximum level's rate.
            Assert.Equal(0, Hero.levelSkillGetRoleData.atk);
            Assert.Equal(ConfigManager.Skills[902].effect[2] * ConfigManager.SkillLvs[max].skillEffectRate, Hero.levelSkillGetRoleDataRatio.atk, 4);
            Assert.False(Shown("UIBattleSelectSkill"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void KillingTheFinalBossWinsTheRunAndCountsTheMapCleared()
        {
            // The layer of the third boss.
            StartBattleOnLayer(ConfigManager.Maps[1].bossLayers[2]);
            // The boosts are large enough to win the boss fight. The two updates carry the raised
            // level stats into the running battle.
            Hero.levelGetRoleData.atk += 5000;
            Hero.levelGetRoleData.HPMax += 100000;
            Hero.UpdateLevelRoleData();
            Hero.UpdateBattleRoleData();
            // The boss on this layer must be one of the map's final bosses.
            Assert.Contains(Grid(3, 3).gridData.bossData.bossConfig.bossId, ConfigManager.Maps[1].finalBossId);
            ClearLayer();
            Attack((3, 3));
            // Exactly one equip drops, taken from the final boss equips.
            Assert.Contains(BattleDataManager.Instance.battleGetEquips.equips.Single().equipID, ConfigManager.Maps[1].finalBossEquipIds);
            WaitFor("UIBattleOverStats");
            Assert.False(Shown("UIBattleSelectSkill"));
            // A won run pays at rate 1.
            Assert.Equal(1f, BattleDataManager.Instance.assetGetRate);
            Assert.Equal("本次冒险，已通过<color=#FCCA5F>9/9</color>层", TextOf("UIBattleOverStats/bg/textMapLayerInfo"));
            Click("UIBattleOverStats/bg/btnOpenOverAward");
            Click("UIBattleOverResult/bg/btnOk");
            Transform uiRoot = Find("UIRoot").transform;
            // The last child of UIRoot is the screen on top, which must be the lobby.
            Assert.Equal("UIMain", uiRoot.GetChild(uiRoot.childCount - 1).name);

            // Restart reloads from saved data. One map clear and a best layer of 9 must have been
            // saved.
            Restart();
            Assert.Equal(1, PlayerData.allMapLevel.GetMap(1).succeedLevelCount);
            Assert.Equal(9, PlayerData.allMapLevel.GetMap(1).succeedMaxLayer);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AutoBattleAsksForAnAdThenFightsAndPicksByItselfUntilStopped()
        {
            StartBattle();
            Click("bottom/btnAuto");
            // On the first press, auto battle asks for an ad.
            Assert.Contains("观看广告今天可以开启自动，\n确认开启吗？", Prompts());
            Click("UIPromptAD/bg/btnConfirm");
            Engine.Wait(0.2f);
            // Watching the ad counts it for the day, starts auto battle and turns on the automatic
            // pick.
            Assert.Equal(1, PlayerData.battleAD.battleAuto_AdCount);
            Assert.True(Shown("bottom/btnCloseAuto"));
            Assert.True(Find("bottom/toggleAutoSelectSkill").GetComponent<Toggle>().isOn);

            // No drag: the board is cleared by itself, and the award is picked after the countdown.
            WaitFor("UIBattleSelectLayerAward");
            Assert.True(Shown("UIBattleSelectLayerAward/bg/autoCD/imgProgressBar_AutoCD"));
            // The countdown shows a value between 0.1 and 3.
            Assert.InRange(float.Parse(TextOf("UIBattleSelectLayerAward/bg/autoCD/textProgressValue_AutoCD")), 0.1f, 3f);
            WaitFor("UIBattleSelectLayerAward", false);
            Engine.Wait(1.5f);
            Assert.Equal("第2层", TextOf("UIBattle/top/textMapLayer"));
            // On layer 2 the hero moves to (0,0) and fights without any drag.
            for (int i = 0; i < 100 && Grid(0, 0).gridData.gridState != LevelGridState.Kill; i++)
            {
                Engine.Wait(0.1f);
            }
            Assert.Equal(LevelGridState.Kill, Grid(0, 0).gridData.gridState);

            Click("bottom/btnCloseAuto");
            Assert.False(Shown("bottom/btnCloseAuto"));
            Assert.False(BattleDataManager.Instance.isAutoBattle);
            // Three seconds let a fight already under way end. The kill count must then stay the
            // same over the next five seconds.
            Engine.Wait(3);
            int killed = Board.grids.Cast<BattleGridsManager.GridItem>().Count(g => g.gridData.gridState == LevelGridState.Kill);
            Engine.Wait(5);
            Assert.Equal(killed, Board.grids.Cast<BattleGridsManager.GridItem>().Count(g => g.gridData.gridState == LevelGridState.Kill));

            // Counted today: the button starts it again without an ad.
            Click("bottom/btnAuto");
            Assert.False(Shown("UIPromptAD"));
            Assert.True(BattleDataManager.Instance.isAutoBattle);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpeedX2WaitsForProgressAndX3IsUnlockedForTheDayByAnAd()
        {
            StartBattle();
            // Resets the x4 set by StartBattle, so the speeds chosen below can be read back
            // exactly.
            Time.timeScale = 1;
            Click("bottom/btnBattleSpeed");
            Assert.Equal("速度 x 1", TextOf("speedSetting/speedItemParent/speedItem/textSpeed"));
            // x2 shows an unlock button and x3 is not listed yet.
            Assert.True(Shown("speedItem#2/btnUnlock"));
            Assert.False(Shown("speedItem#3"));
            Click("speedItem#2/btnUnlock");
            Assert.Contains("加速x2 功能将在通过第三层以后开启！", Prompts());
            Click("speedSetting/btnClose");
            Assert.False(Shown("speedSetting"));

            // Layer 3 of map 1 passed: x2 is open, with a hint, and x3 waits for an ad.
            PlayerData.allMapLevel.GetMap(1).succeedMaxLayer = 3;
            Click("bottom/btnBattleSpeed");
            Assert.Contains("恭喜解锁速度x2\n点选右侧的速度x2 \n 可以开启加速!", Prompts());
            Assert.False(Shown("speedItem#2/btnUnlock"));
            Click("speedSetting/speedItemParent/speedItem#2");
            Assert.Equal(2, Time.timeScale);
            Assert.Equal("加速 x2", TextOf("bottom/btnBattleSpeed"));

            Click("speedItem#3/btnUnlock");
            Assert.Contains("观看广告可以今天解锁该加速，\n是否解锁？", Prompts());
            Click("UIPromptAD/bg/btnConfirm");
            Engine.Wait(0.2f);
            // The ad unlock also switches to x3 at once. x4 then shows its own unlock button.
            Assert.Equal(3, Time.timeScale);
            Assert.Equal("加速 x3", TextOf("bottom/btnBattleSpeed"));
            Assert.False(Shown("speedItem#3/btnUnlock"));
            Assert.True(Shown("speedItem#4/btnUnlock"));
            // Entries follow the speed minus one: x1 and x2 are open, x3 was opened by the ad, and
            // x4 is still closed. Only the one ad is counted.
            Assert.Equal(new[] { 1, 1, 1, 0 }, PlayerData.battleAD.battleSpeed_AdCounts);
            Assert.Equal(1, PlayerData.lookAdCount);

            // The first item is x1.
            Click("speedSetting/speedItemParent/speedItem");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("加速 x1", TextOf("bottom/btnBattleSpeed"));
            Click("speedSetting/btnOk");
            Assert.False(Shown("speedSetting"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SpeedAndAutoAdsCountForTheDay()
        {
            var ad = new PlayerData_BattleAD();
            // Init on a fresh object gives x1 open and nothing else.
            ad.Init();
            Assert.Equal(new[] { 1, 0, 0, 0 }, ad.battleSpeed_AdCounts);
            // AddLookSpeedAd(2) marks entry 2, which is x3. A second Init on the same day keeps it
            // and the auto count.
            ad.AddLookSpeedAd(2);
            ad.battleAuto_AdCount = 1;
            ad.Init();
            Assert.Equal(new[] { 1, 0, 1, 0 }, ad.battleSpeed_AdCounts);
            Assert.Equal(1, ad.battleAuto_AdCount);

            // A new day clears them; so does a clock set back, which is also reported.
            ad.lastResetTime -= 24 * 3600 * 1000L;
            ad.Init();
            Assert.Equal(new[] { 1, 0, 0, 0 }, ad.battleSpeed_AdCounts);
            Assert.Equal(0, ad.battleAuto_AdCount);
            Assert.False(ad.HasErrorTime());
            ad.AddLookSpeedAd(3);
            // After the reset, one hour later than the stored time lies in the future. Init
            // reports it through HasErrorTime and clears the counts again.
            ad.lastResetTime += 3600 * 1000L;
            ad.Init();
            Assert.True(ad.HasErrorTime());
            Assert.Equal(new[] { 1, 0, 0, 0 }, ad.battleSpeed_AdCounts);
        }

        [Fact]
        public void AStoredReviveBringsTheHeroBackByItselfAndIsCounted()
        {
            StartBattle();
            // One stored revive is used up by the death below.
            Hero.battleLastRoleData.revive = 1;
            DieInAFight();
            Assert.Equal(1, BattleDataManager.Instance.heroReviveCount);
            Assert.False(Hero.isDie);
            Assert.Equal(0, Hero.battleLastRoleData.revive, 4);
            // No ad prompt appears, because the stored revive was used.
            Assert.False(Shown("UIPromptAD"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheReviveAdBringsTheHeroBackAtFullHp()
        {
            StartBattle();
            DieInAFight();
            // With no stored revive, death asks for an ad revive.
            Assert.Contains("观看广告可以满血复活，\n是否复活？", Prompts());
            Click("UIPromptAD/bg/btnConfirm");
            Assert.False(Shown("UIPromptAD"));
            Engine.Wait(0.2f);
            Assert.Equal(1, PlayerData.lookAdCount);
            // The hero is still dead 0.2 s after the ad. The loop waits up to 30 × 0.05 s for the
            // revive.
            Assert.True(Hero.isDie);
            for (int i = 0; i < 30 && Hero.isDie; i++)
            {
                Engine.Wait(0.05f);
            }
            Assert.False(Hero.isDie);
            Assert.Equal(1, BattleDataManager.Instance.heroReviveCount);
            // The revived HP must be above 90 % of the maximum.
            Assert.True(Hero.battleLastRoleData.HP > Hero.battleLastRoleData.HPMax * 0.9);

            // Retreating after the revive shows it in the run summary.
            Click("bottom/btnRetreat");
            Click("UIPromptBool/bg/btnConfirm");
            Engine.Wait(0.5f);
            Assert.Equal("本次冒险累计复活次数：<color=#FCCA5F>1</color>", TextOf("UIBattleOverStats/bg/textReviveInfo"));
            Assert.Empty(Engine.Errors);
        }
    }
}
