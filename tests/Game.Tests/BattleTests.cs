using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : GameTest
    {
        /// <summary>Enters the lobby and starts a battle on map 1 with the hero given.</summary>
        private void StartBattle(int heroId = 1)
        {
            EnterLobby();
            PlayerData.currentSelectedHeroID = heroId;
            Click("center/btnStartGame");
            Engine.Wait(1.5f);
            // The battle's own x4 speed keeps the duels short on the test clock.
            Time.timeScale = 4;
        }

        private static BattleGridsManager Board => AssetManager.Instance.GetUI<UIBattle>().GetComponentInChildren<BattleGridsManager>();

        private static BattleGridsManager.GridItem Grid(int x, int y) => Board.grids.Cast<BattleGridsManager.GridItem>().First(g => g.gridData.indexX == x && g.gridData.indexY == y);

        private static string EnemyAt(int x, int y) => Grid(x, y).transform.name + "/battleGridEnemy";

        /// <summary>Drags the hero over the grids given, then waits until each is cleared.</summary>
        private static void Attack(params (int x, int y)[] path)
        {
            Engine.Drag(new[] { "imgPlayerHero" }.Concat(path.Select(p => EnemyAt(p.x, p.y))).ToArray());
            foreach (var p in path)
            {
                for (int i = 0; i < 120 && Grid(p.x, p.y).gridData.gridState != LevelGridState.Kill; i++)
                {
                    Engine.Wait(0.5f);
                }
                Assert.Equal(LevelGridState.Kill, Grid(p.x, p.y).gridData.gridState);
            }
            Engine.Wait(1.2f);
        }

        [Fact]
        public void StartShowsTheBoardOfLayerOneAndTheNewPlayersHint()
        {
            StartBattle();
            Assert.Equal(ConfigManager.Maps[1].mapName, TextOf("UIBattle/top/textMapName"));
            Assert.Equal("第1层", TextOf("UIBattle/top/textMapLayer"));
            var monsters = Board.grids.Cast<BattleGridsManager.GridItem>().Where(g => g.enemyData != null).ToList();
            Assert.Equal(9, monsters.Count);
            Assert.All(monsters, g => Assert.True(g.gridData.indexX < 3 && g.gridData.indexY < 3));
            Assert.All(monsters, g => Assert.Equal(g.enemyData.lastEnemyData.HP.ToString("F0"), TextOf(EnemyAt(g.gridData.indexX, g.gridData.indexY) + "/params/textHp")));
            Assert.Equal(LevelGridState.CanGo, Grid(0, 0).gridData.gridState);
            Engine.Wait(1);
            Assert.Contains("滑动格子中红棋到相邻的\n活跃怪物即可开始攻击！", Prompts());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DraggingOntoAReachableMonsterFightsItAndOpensTheNextGrids()
        {
            StartBattle();
            Engine.Drag("imgPlayerHero", EnemyAt(1, 1));
            Assert.Contains("该区域暂时不能到达！", Prompts());
            Engine.Drag("imgPlayerHero", EnemyAt(0, 0), EnemyAt(1, 1));
            Assert.Contains("预设路径错误！", Prompts());
            Assert.Null(BattleDataManager.Instance.current_MonsterData);

            Attack((0, 0));
            Assert.True(Grid(0, 0).enemyData.isDie);
            Assert.Equal(ConfigManager.Maps[1].monsterExp, BattleDataManager.Instance.exp);
            Assert.Equal(LevelGridState.CanGo, Grid(0, 1).gridData.gridState);
            Assert.Equal(LevelGridState.CanGo, Grid(1, 0).gridData.gridState);
            double heroHp = BattleDataManager.Instance.current_HeroData.battleLastRoleData.HP;
            Assert.Equal(heroHp.ToString("0") + "/" + BattleDataManager.Instance.current_HeroData.battleLastRoleData.HPMax.ToString("0"), TextOf("battlePK/actorHero/hpBg/textHpValue"));

            Attack((1, 0), (1, 1), (1, 2));
            Assert.Equal(4 * ConfigManager.Maps[1].monsterExp, BattleDataManager.Instance.exp);
            Assert.Empty(Engine.Errors);
        }
    
        [Fact]
        public void ClearingTheLayerPaysCoinHealsAndLeadsToTheNextLayer()
        {
            StartBattle();
            Click("UIBattle/btnEnterNextLayer");
            Assert.Contains("当前还不能进入下一关，请先消灭怪物!", Prompts());

            Attack((0, 0), (1, 0), (2, 0), (2, 1));
            var hero = BattleDataManager.Instance.current_HeroData.battleLastRoleData;
            hero.HP = 100;
            Attack((2, 2));
            Assert.Equal(ConfigManager.Maps[1].layerCoin, BattleDataManager.Instance.coin);
            Assert.True(hero.HP >= 100 + hero.HPMax * ConfigManager.Maps[1].layerAddHpProp - 50);
            Assert.True(Shown("UIBattleSelectLayerAward"));
            Click("UIBattleSelectLayerAward/bg/skillLayout/awardItem/btnSelectGet");
            Engine.Wait(1.5f);
            Assert.False(Shown("UIBattleSelectLayerAward"));
            Assert.Equal("第2层", TextOf("UIBattle/top/textMapLayer"));
            Assert.Equal(2, PlayerData.allMapLevel.GetMap(1).mapLevelLayer);
            Assert.Equal(LevelGridState.CanGo, Grid(0, 0).gridData.gridState);
            Assert.Empty(Engine.Errors);
        }
    }
}
