/*
 * Tests startup: creating and reloading the save, the sign-in checks before entering the game, and
 * what the lobby shows. These include the contact text, the map name, the map red dot, the
 * currency bar and the bottom tabs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PlayerIdentity;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstStartCreatesTheNewPlayerAndASecondStartLoadsIt()
        {
            StartGame();
            // A new player gets 200 coins, 200 experience and 10 diamonds, every hero that costs 0
            // diamonds, and map 1. The first hero in the configuration is selected.
            Assert.True(PlayerData.isNewPlayer);
            Assert.Equal(200, PlayerData.coin.value);
            Assert.Equal(200, PlayerData.exp.value);
            Assert.Equal(10, PlayerData.diamond.value);
            int[] freeHeroes = ConfigManager.Heros.Values.Where(h => h.unlockCostDiamond == 0).Select(h => h.heroId).ToArray();
            Assert.Equal(freeHeroes, PlayerData.allHero.heros.Select(h => h.heroId));
            Assert.Equal(new[] { 1 }, PlayerData.allMapLevel.maps.Select(m => m.mapId));
            Assert.Equal(ConfigManager.Heros.Keys.First(), PlayerData.currentSelectedHeroID);
            Assert.True(Shown("UIGameMainBg"));

            PlayerData.coin.Add(5);
            PlayerData.Save();
            Restart();
            Assert.False(PlayerData.isNewPlayer);
            Assert.Equal(205, PlayerData.coin.value);
            // Restarting loads the saved data instead of creating a new player. The coin change
            // survives, and only one hero is loaded.
            Assert.Single(PlayerData.allHero.heros);
        }

        [Fact]
        public void EnterGameNeedsASignedInPlayer()
        {
            StartGame();
            Click("btnEnterGame");
            Assert.Contains("ID异常，即将退出！", Prompts());
            // A later notice without a callback leaves the first one its own.
            PlayerIdentityManager.SignInAsGuest();
            Click("btnEnterGame");
            Click("UIPromptConfirm/promptItem/btnConfirm");
            // Confirming the first notice, the one shown when no one is signed in, requests the
            // game to quit.
            Assert.True(Engine.QuitRequested);

            Restart();
            PlayerIdentityManager.SignInAsGuest();
            Click("btnEnterGame");
            // A guest is stopped by a notice and never reaches the main screen. Only a named
            // sign-in, below, gets through.
            Assert.Contains(Prompts(), p => p.StartsWith("为响应防沉迷号召"));
            Assert.False(Shown("UIMain"));

            PlayerIdentityManager.SignIn("alice");
            Click("btnEnterGame");
            Assert.True(Shown("UIMain"));
            Assert.False(Shown("UIGameMainBg"));
            Assert.False(Shown("LoginStatus"));
        }

        [Fact]
        public void LobbyShowsContactMapNameAndTheRedDotOfAnUnclaimedFirstClear()
        {
            EnterLobby();
            Assert.Equal(GameSettings.Instance.gm_contactInfo, TextOf("UIMain/center/textContactInfo"));
            Assert.Equal(ConfigManager.Maps[1].mapName, TextOf("UIMain/center/uiMapName"));
            Assert.False(Shown("center/btnMap/btnMap_RedDot"));

            PlayerData.allMapLevel.GetMap(1).succeedLevelCount = 1;
            AssetManager.Instance.Open<UIMain>();
            // The red dot appears when map 1 has a cleared level whose first-clear award has not
            // been claimed. Claiming it hides the dot again.
            Assert.True(Shown("center/btnMap/btnMap_RedDot"));
            PlayerData.allMapLevel.GetMap(1).isGetFirstFinishAward = true;
            AssetManager.Instance.Open<UIMain>();
            Assert.False(Shown("center/btnMap/btnMap_RedDot"));
        }

        [Fact]
        public void CurrencyBarShowsTheTotalsAndFollowsUpdates()
        {
            EnterLobby();
            Assert.Equal("200", TextOf("TopAssetUI/Coin/textCoin"));
            PlayerData.coin.Add(300);
            // The bar does not change at once, so the test waits for its update before checking
            // the new total.
            Engine.Wait(1);
            Assert.Equal("500", TextOf("TopAssetUI/Coin/textCoin"));
        }
    

        [Fact]
        public void BottomTabsShowOneCentreViewAtATime()
        {
            EnterLobby();
            Transform centre = AssetManager.Instance.GetUI<UIMain>().centerViewParent;
            foreach (string tab in new[] { "btnHero", "btnAchievement", "btnEquip", "btnCampsite" })
            {
                Click("bottom/" + tab);
                // After each tab, exactly one view sits under the centre parent. Opening a tab
                // replaces the previous view rather than adding to it.
                Assert.Same(centre, Assert.Single(centre.GetComponentsInChildren<UIBase>()).transform.parent);
            }
            Assert.True(Shown("centerViewParent/UICampsite"));
            Click("bottom/btnBattle");
            // The battle tab clears the centre area.
            Assert.Empty(centre.GetComponentsInChildren<UIBase>());
        }
    }
}
