using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Starts a battle from the lobby and fights on the board as the host does.
    /// </summary>
    public abstract class BattleTest : GameTest
    {
        /// <summary>Enters the lobby and starts a battle on map 1 with the hero given.</summary>
        protected void StartBattle(int heroId = 1)
        {
            EnterLobby();
            PlayerData.currentSelectedHeroID = heroId;
            Click("center/btnStartGame");
            Engine.Wait(1.5f);
            // The battle's own x4 speed keeps the duels short on the test clock.
            Time.timeScale = 4;
        }

        /// <summary>Starts a battle and goes straight to the layer given, as BattleGridsManager.TestJumpToLayer does.</summary>
        protected void StartBattleOnLayer(int layer)
        {
            StartBattle();
            Engine.Wait(3);
            BattleDataManager.Instance.currentMapLayer.mapLevelLayer = layer;
            Messenger.Broadcast("Battle_EnterNextLayer");
        }

        protected static BattleGridsManager Board => AssetManager.Instance.GetUI<UIBattle>().GetComponentInChildren<BattleGridsManager>();

        protected static BattleGridsManager.GridItem Grid(int x, int y) => Board.grids.Cast<BattleGridsManager.GridItem>().First(g => g.gridData.indexX == x && g.gridData.indexY == y);

        protected static string EnemyAt(int x, int y) => Grid(x, y).transform.name + "/battleGridEnemy";

        /// <summary>Drags the hero over the grids given, then waits until each is cleared.</summary>
        protected static void Attack(params (int x, int y)[] path)
        {
            Engine.Drag(new[] { "imgPlayerHero" }.Concat(path.Select(p => EnemyAt(p.x, p.y))).ToArray());
            foreach (var p in path)
            {
                for (int i = 0; i < 600 && Grid(p.x, p.y).gridData.gridState != LevelGridState.Kill; i++)
                {
                    Engine.Wait(0.1f);
                }
                Assert.Equal(LevelGridState.Kill, Grid(p.x, p.y).gridData.gridState);
            }
        }
    }
}
