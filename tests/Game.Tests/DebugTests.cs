/*
 * Exercises the game's debug-only tools against a running engine: the time-scale window, the
 * config checker, editable test config files, the board generator, the boss-skill picker and the
 * role parameter editor. Each debug test runs its body through InMode, which switches the runtime
 * mode first and restores release mode and reloaded configs afterwards, even when an assertion
 * throws. Steps inside a test are order-dependent, since each click or attack acts on the state
 * the previous one left.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DebugTests : BattleTest
    {
        /// <summary>
        /// Clears leftover test config files before switching mode, so a Debug run starts from the
        /// shipped tables rather than edits made by an earlier test.
        /// </summary>
        private static void InMode(RuntimeMode mode, Action action)
        {
            TestCanChangeConfig.ClearDeleteTestConfigFiles();
            GameSettings.Instance.Mode = mode;
            try
            {
                action();
            }
            finally
            {
                // Back to the shipped tables, and no test configs left for the next test.
                GameSettings.Instance.Mode = RuntimeMode.Release;
                ConfigManager.InitLoadAllConfig();
            }
        }

        [Fact]
        public void DebugObjectsShowOnlyInDebugMode()
        {
            // In release mode the lobby must draw no GUI buttons at all and must not show the
            // clear-configs button.
            EnterLobby();
            Assert.Empty(Engine.GuiButtons);
            Assert.False(Shown("debug/btnClearConfigs"));

            InMode(RuntimeMode.Debug, () =>
            {
                // A restart is needed because the debug objects are built when the lobby loads, so
                // changing the mode alone would not show them.
                RestartIntoLobby();
                Assert.Contains("设置TimeScale-○", Engine.GuiButtons);
                Assert.True(Shown("debug/btnClearConfigs"));
            });
        }

        [Fact]
        public void TimeScaleWindowSetsTheScaleAndKeepsItsPosition()
        {
            InMode(RuntimeMode.Debug, () =>
            {
                StartGame();
                Assert.True(Engine.PressGui("设置TimeScale-○"));
                Assert.True(Engine.PressGui("4"));
                Assert.Equal(4, Time.timeScale);
                Assert.True(Engine.PressGui("Reset=>1"));
                Assert.Equal(1, Time.timeScale);

                Find("DebugTools").SetActive(false);
                // Hiding DebugTools persists the window position; the stored string is compared
                // exactly as written.
                Assert.Equal("32_32_1", PlayerPrefs.GetString("ChangeTimeScale_Position"));
            });
        }

        [Fact]
        public void ConfigCheckLogsTheFirstMap()
        {
            // Runs without InMode, so only the config check itself and one engine step decide what
            // reaches the log.
            StartupScene.BuildConfigTest();
            Engine.Step();
            Assert.Contains(ConfigManager.Maps[1].mapName, Debug.Logs);
        }

        [Fact]
        public void TestConfigsAreWrittenEditedReloadedAndCleared()
        {
            InMode(RuntimeMode.Debug, () =>
            {
                EnterLobby();
                string mapFile = Path.Combine(dataDir, Application.productName + "_TestConfig", "Map.txt");
                // Edits the test copy of the map table by plain text replacement of the first
                // map's name, then reloads it.
                File.WriteAllText(mapFile, File.ReadAllText(mapFile).Replace(ConfigManager.Maps[1].mapName, "测试地图"));
                Click("debug/btnReloadConfigs");
                Assert.Contains("加载测试配置序列化成功", Prompts());
                Assert.Equal("测试地图", ConfigManager.Maps[1].mapName);

                // Truncated JSON forces the reload's failure path and its error prompt.
                File.WriteAllText(mapFile, "[{");
                Click("debug/btnReloadConfigs");
                Assert.Contains("加载测试配置异常，请检查最后修改的内容", Prompts());

                Click("debug/btnClearConfigs");
                Assert.Contains("清理了测试配置", Prompts());
                // Clearing removes the whole test config directory, not just the edited file.
                Assert.False(Directory.Exists(Path.GetDirectoryName(mapFile)));
            });
        }

        [Fact]
        public void BoardGeneratorDrawsTheLayerItComputes()
        {
            InMode(RuntimeMode.Debug, () =>
            {
                StartBattle();
                BattleMapLayerData layer = Find("debug/testBattle").GetComponent<TestBattle>().battleMapLayerData;
                Assert.True(Engine.PressGui("随机怪物数据"));
                // Orders cells by indexX * 4 + indexY, so cell (1, 2) sorts as 6. A monster cell
                // becomes its type, color and shape joined, an award cell becomes "A" plus its
                // count, and an empty cell becomes "□".
                string[] cells = layer.gridDatas.Cast<BattleMapGridData>().OrderBy(d => d.indexX * 4 + d.indexY)
                    .Select(d => d.enemyData != null ? "" + d.enemyData.monsterConfig.type + d.enemyData.monsterConfig.color + d.enemyData.monsterConfig.shape
                        : d.combineAwards != null ? "A" + d.combineAwards.Count : "□").ToArray();
                // The drawn grid is the run of GUI buttons that follows the generator button.
                Assert.Equal(cells, Engine.GuiButtons.SkipWhile(b => b != "随机怪物数据").Skip(1));
            });
        }

        [Fact]
        public void BossSkillsChosenInThePickerAreTheNextBosssSkills()
        {
            InMode(RuntimeMode.Debug, () =>
            {
                StartBattleOnLayer(3);
                // Clears a chain of five cells so the boss-skill picker button becomes usable on
                // layer 3.
                Attack((0, 0), (1, 0), (2, 0), (2, 1), (2, 2));
                Click("testSettingRoleParam/btnOpenSetBossSkiil");
                Click("DebugSetBossSkills/debugSkillParent/item(Clone)#3");
                Click("DebugSetBossSkills/debugSkillParent/item(Clone)#5");
                Click("DebugSetBossSkills/btnSetBossSkillOK");
                Assert.Contains("设置成功", Prompts());
                int[] chosen = TestSetBossSkills.testSkillIds.ToArray();
                Assert.Equal(2, chosen.Length);
                Attack((3, 3));
                // Compared as sorted sets, so the order in which skills were picked does not
                // matter.
                Assert.Equal(chosen.OrderBy(id => id), BattleActorMonster.bossSkillDatas.dicSkillIdAndSkillDatas.Keys.OrderBy(id => id));
            });
        }

        [Fact]
        public void RoleParameterEditorChangesTheFightersValues()
        {
            InMode(RuntimeMode.Debug, () =>
            {
                StartBattle();
                // Freezing time keeps the battle from changing values between each read and its
                // assertion.
                Time.timeScale = 0;
                Engine.Drag("imgPlayerHero", EnemyAt(0, 0));
                Click("testSettingRoleParam/btnOpen");
                double atk = BattleDataManager.Instance.current_HeroData.battleLastRoleData.atk;
                Engine.Type("paramParent/item(Clone)#2/InputField", "100");
                Click("paramParent/item(Clone)#2/btnAdd");
                Assert.Equal(atk + 100, BattleDataManager.Instance.current_HeroData.battleLastRoleData.atk);
                // The value label shows two decimals, so 110 reads "110.00".
                Assert.Equal((atk + 100).ToString("0.00"), TextOf("paramParent/item(Clone)#2/textValue"));
                // An HP edit is kept, not healed back by the recompute.
                double heroHp = BattleDataManager.Instance.current_HeroData.battleLastRoleData.HP;
                // The unnumbered item path addresses the first parameter row.
                Engine.Type("paramParent/item/InputField", "100");
                Click("paramParent/item/btnReduce");
                Assert.Equal(heroHp - 100, BattleDataManager.Instance.current_HeroData.battleLastRoleData.HP);

                Click("changeTargets/togMonster");
                // Holds the monster's data object itself, so the later HP read sees the edit made
                // through the editor.
                BaseRoleData monster = BattleDataManager.Instance.current_MonsterData.lastEnemyData;
                double hp = monster.HP;
                Engine.Type("paramParent/item/InputField", "50");
                Click("paramParent/item/btnReduce");
                Assert.Equal(hp - 50, monster.HP);
            });
        }
    }
}
