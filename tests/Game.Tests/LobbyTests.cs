/*
 * Drives the lobby's map, hero, setting, clear-data and contact screens through clicks and holds,
 * checking screen text and PlayerData. Tests that end in RestartIntoLobby prove the change was
 * saved. The arithmetic in the asserts rests on a new player's 200 coins, 200 exp and 10 diamonds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>
        /// The first card is the template named "card", and later cards are clones, so MapCard2 is
        /// the second map.
        /// </summary>
        private const string MapCard1 = "mapCardParent/card";
        private const string MapCard2 = "mapCardParent/card(Clone)";

        [Fact]
        public void MapListSelectsAnUnlockedMapAndTheChoiceSurvivesARestart()
        {
            EnterLobby();
            // Map 2 is unlocked directly in the store so the list has two selectable maps.
            PlayerData.allMapLevel.AddMap(2);
            Click("center/btnMap");
            // Map 1 is what a new player sees first.
            Assert.Equal("幽暗森林", TextOf("viewMapDetails/textMapName"));

            Click(MapCard2);
            Assert.Equal(2, PlayerData.currentSelectedMapID);
            Assert.Equal("熔岩峡谷", TextOf("UIMain/center/uiMapName"));
            // With two maps unlocked, right from map 2 gives map 1 and left goes back to 2.
            Click("UIMapSelect/btnRight");
            Assert.Equal(1, PlayerData.currentSelectedMapID);
            Click("UIMapSelect/btnLeft");
            Assert.Equal(2, PlayerData.currentSelectedMapID);
            Click("UIMapSelect/MainTop/btnClose");
            Assert.False(Shown("UIMapSelect"));

            RestartIntoLobby();
            Assert.Equal(2, PlayerData.currentSelectedMapID);
            Assert.Equal("熔岩峡谷", TextOf("UIMain/center/uiMapName"));
        }

        [Fact]
        public void UnlockingAMapNeedsDiamondsAndAClearedPredecessorAndCostsItsPrice()
        {
            EnterLobby();
            Click("center/btnMap");
            Click(MapCard2);
            // Map 2 costs 50 diamonds, and a locked map offers no select button.
            Assert.Equal("50", TextOf("lockStyleBg/textUnlockDiamond"));
            Assert.False(Shown("bottom/btnSelectMap"));
            Click("lockStyleBg/btnUnlock");
            // 10 diamonds are short of the 50 needed.
            Assert.Contains("钻石不足！", Prompts());

            // Map 2's predecessor is map 1: cleared once it has a won run (succeedLevelCount > 0).
            PlayerData.diamond.Add(100);
            Click(MapCard2);
            Click("lockStyleBg/btnUnlock");
            Assert.Contains("需要先通关【幽暗森林】", Prompts());
            // The predecessor check refuses before any confirm prompt opens.
            Assert.False(Shown("UIPromptBool"));

            PlayerData.allMapLevel.GetMap(1).succeedLevelCount = 1;
            Click(MapCard2);
            Click("lockStyleBg/btnUnlock");
            Assert.Equal("确定消耗钻石x50解锁该地图吗？", TextOf("UIPromptBool/bg/textInfo"));
            Click("UIPromptBool/bg/btnCancel");
            // Cancel spends nothing, so the balance stays at 10 + 100 = 110.
            Assert.Equal(110, PlayerData.diamond.value);
            Assert.Null(PlayerData.allMapLevel.GetMap(2));

            Click("lockStyleBg/btnUnlock");
            Click("UIPromptBool/bg/btnConfirm");
            // 110 − 50 = 60, and the newly unlocked map becomes the selected one.
            Assert.Equal(60, PlayerData.diamond.value);
            Assert.NotNull(PlayerData.allMapLevel.GetMap(2));
            Assert.Equal(2, PlayerData.currentSelectedMapID);
            Assert.Contains("解锁地图成功~", Prompts());
            Assert.False(Shown("lockStyleBg"));
            Assert.Equal("熔岩峡谷", TextOf("UIMain/center/uiMapName"));
        }

        [Fact]
        public void FirstClearAwardIsRefusedBeforeAClearAndPaysOnlyOnce()
        {
            EnterLobby();
            Click("center/btnMap");
            Click("viewMapDetails/btnLookAward");
            Assert.Equal("首次通关奖励", TextOf("UIFirstFinishAward/bg/textTitle"));
            Click("bg/btnReceiveAward");
            Assert.Contains("需要首次通过本关卡才能领取！", Prompts());
            // The refused claim pays nothing, so coins stay at the starting 200.
            Assert.Equal(200, PlayerData.coin.value);
            Click("UIFirstFinishAward/btnCloseBg");

            PlayerData.allMapLevel.GetMap(1).succeedLevelCount = 1;
            Click("viewMapDetails/btnLookAward");
            Click("bg/btnReceiveAward");
            Assert.Contains("<color=yellow>领取成功！</color>", Prompts());
            Assert.Equal("已领取", TextOf("bg/btnReceiveAward/btnReceiveAward_Text"));
            // A second claim is refused and does not pay again.
            Click("bg/btnReceiveAward");
            Assert.Contains("<color=yellow>已领取过！不能再领取</color>", Prompts());

            // firstFinishAward of map 1: exp 300, coin 300, diamond 30, equipment 9; paid once.
            Assert.Equal(500, PlayerData.exp.value);
            // 200 + 300 coins and 10 + 30 diamonds.
            Assert.Equal(500, PlayerData.coin.value);
            Assert.Equal(40, PlayerData.diamond.value);
            Assert.Equal(1, PlayerData.allEquips.equips.Single(e => e.equipID == 9).equipCount);
            Click("UIFirstFinishAward/btnCloseBg");
            // With the award taken, both red dots are cleared.
            Assert.False(Shown("viewMapDetails/btnLookAward/redDot"));
            Assert.False(Shown("center/btnMap/btnMap_RedDot"));

            RestartIntoLobby();
            Assert.True(PlayerData.allMapLevel.GetMap(1).isGetFirstFinishAward);
            Assert.Equal(500, PlayerData.coin.value);
        }

        [Fact]
        public void SelectingAnOwnedHeroMakesItCurrentAndTheLobbyIconFollows()
        {
            EnterLobby();
            PlayerData.allHero.AddHero(2);
            PlayerData.InitRuntimeData();
            // The description text is replaced so the skill's {1} placeholder shows the filled
            // value 0.5.
            ConfigManager.Descs["skill_1002"].cn = "昏迷{1}秒";
            Click("bottom/btnHero");
            Assert.Equal("见习勇士", TextOf("viewHeroDetails/textHeroName"));
            Assert.Contains("昏迷0.5秒", TextOf("viewHeroDetails/textSkillDetails"));
            // Hero 1's details show four equip points.
            Assert.Equal(4, Find("viewHeroDetails/equipPoints").transform.childCount);

            Click("UIHeroSelect/btnRight");
            Assert.Equal(2, PlayerData.currentSelectedHeroID);
            Assert.Equal("hero_2", Find("center/HeroIconBg/imgHeroIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("生命：800", TextOf("viewHeroDetails/textHp"));

            // Right again shows a locked hero, which does not become current, so the selection
            // stays 2 and unlock replaces select and upgrade.
            Click("UIHeroSelect/btnRight");
            Assert.Equal(2, PlayerData.currentSelectedHeroID);
            Assert.True(Shown("viewHeroDetails/btnUnlock"));
            Assert.False(Shown("bottom/btnSelectHero"));
            Assert.False(Shown("viewHeroDetails/btnUpgrade"));

            Click("heroCardParent/card");
            Assert.Equal(1, PlayerData.currentSelectedHeroID);
            Assert.Equal("hero_1", Find("center/HeroIconBg/imgHeroIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }

        [Fact]
        public void UnlockingAHeroCostsDiamondsAndTheAttributeViewListsIt()
        {
            EnterLobby();
            Click("bottom/btnHero");
            Click("UIHeroSelect/btnRight");
            Click("viewHeroDetails/btnUnlock");
            // 10 diamonds are short of the 50 price.
            Assert.Contains("钻石不足！", Prompts());

            PlayerData.diamond.Add(100);
            Click("UIHeroSelect/btnRight");
            Click("viewHeroDetails/btnUnlock");
            Assert.Equal("确定消耗钻石x50解锁该英雄吗？", TextOf("UIPromptBool/bg/textInfo"));
            Click("UIPromptBool/bg/btnConfirm");
            Assert.Contains("解锁英雄成功~", Prompts());
            // 110 − 50 = 60, and the unlocked hero becomes current.
            Assert.Equal(60, PlayerData.diamond.value);
            Assert.NotNull(PlayerData.allHero.GetHero(2));
            Assert.Equal(2, PlayerData.currentSelectedHeroID);

            Click("viewHeroDetails/btnDetails");
            Assert.Equal("狂斧战士", TextOf("UIHeroSelectAttributeDesc/view/textHeroName"));
            // Each row keeps the text from its first quote on, with the quotes kept, as the
            // expected values show.
            string[] rows = Engine.Dump().Split('\n').Where(l => l.Contains("/textAttribute")).Select(l => l.Substring(l.IndexOf('"'))).ToArray();
            Assert.Equal(13, rows.Length);
            Assert.Equal("\"生命上限:800\"", rows[0]);
            Assert.Equal("\"击晕时间:0.50\"", rows[11]);
        }

        [Fact]
        public void HoldingUpgradeLevelsUpEachStepAtTheQualityRateUntilShort()
        {
            EnterLobby();
            PlayerData.allHero.AddHero(2);
            PlayerData.InitRuntimeData();
            PlayerData.currentSelectedHeroID = 2;
            // The values are set so exactly two upgrades fit.
            PlayerData.exp.value = 300;
            PlayerData.coin.value = 300;
            Click("bottom/btnHero");
            // Quality 2 costs 1.2 times the HeroLv row: Lv1 50/50 -> 60/60, Lv2 90/85 -> 108/102.
            Assert.Equal("60", TextOf("costLayout/textExp"));

            // Two steps are taken: exp 300 − 60 − 108 = 132, and coin 300 − 60 − 102 = 138, going
            // from Lv1 to Lv3.
            Engine.Hold("viewHeroDetails/btnUpgrade", 0.5f);
            Assert.Equal(3, PlayerData.allHero.GetHero(2).heroLv);
            Assert.Equal(132, PlayerData.exp.value);
            Assert.Equal(138, PlayerData.coin.value);
            Assert.Equal("Lv:3", TextOf("viewHeroDetails/textHeroLv"));

            // The next step's cost is more than what is left, so only the prompt changes and
            // nothing is spent.
            Engine.Hold("viewHeroDetails/btnUpgrade", 0.1f);
            Assert.Contains("<color=red>升级材料不足！</color>", Prompts());
            Assert.Equal(3, PlayerData.allHero.GetHero(2).heroLv);
            Assert.Equal(132, PlayerData.exp.value);

            RestartIntoLobby();
            Assert.Equal(3, PlayerData.allHero.GetHero(2).heroLv);
            Assert.Equal(138, PlayerData.coin.value);

            // At the quality's maxLv (25) the button hides and the label breaks to a second line.
            PlayerData.allHero.GetHero(2).heroLv = 25;
            // The level is set past the store, so the runtime data is rebuilt before the screen
            // reads it.
            PlayerData.InitRuntimeData();
            Click("bottom/btnHero");
            Assert.False(Shown("viewHeroDetails/btnUpgrade"));
            Assert.Equal("Lv:25\n<color=yellow>【已满级】</color>", TextOf("viewHeroDetails/textHeroLv"));
        }

        [Fact]
        public void SettingSlidersAndTogglesChangeTheVolumesAndClosingSavesThem()
        {
            EnterLobby();
            Click("center/btnOpenSetting");
            Assert.Equal("版本" + Application.version, TextOf("bg/textGameVersion"));
            Assert.Equal("开", TextOf("bg/toggleMusicVolume"));

            // Clicking the slider sets the sound volume to 0.5, and clicking the toggle turns
            // music to 0.
            Click("bg/sliderSoundVolume");
            Click("bg/toggleMusicVolume");
            Assert.Equal(0.5f, SoundManager.Instance.SoundVolume);
            Assert.Equal(0f, SoundManager.Instance.MusicVolume);
            Assert.Equal("关", TextOf("bg/toggleMusicVolume"));
            // Closing the view is what writes the volumes, and the restart checks that they were
            // restored.
            Click("bg/btnCloseRightTop");
            Assert.False(Shown("UIMainSetting"));

            RestartIntoLobby();
            Click("center/btnOpenSetting");
            Assert.Equal(0.5f, SoundManager.Instance.SoundVolume);
            Assert.Equal(0.5f, Find("bg/sliderSoundVolume").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.False(Find("bg/toggleMusicVolume").GetComponent<UIToggle>().isOn);
        }

        [Fact]
        public void ClearDataAsksAndOnYesStartsOverAsANewPlayer()
        {
            EnterLobby();
            PlayerData.coin.Add(500);
            PlayerData.allMapLevel.AddMap(2);
            PlayerData.currentSelectedMapID = 2;
            // Coins are now 200 + 500 = 700, saved along with map 2 being selected.
            PlayerData.Save(true);
            Click("center/btnOpenSetting");
            Click("bg/btnClearData");
            Assert.Equal("<color=red>您的所有记录将被清除！\n 确认清除吗？</color>", TextOf("UIPromptBool/bg/textInfo"));
            Click("UIPromptBool/bg/btnCancel");
            Assert.False(Shown("UIPromptBool"));
            // Cancel leaves the data untouched.
            Assert.Equal(700, PlayerData.coin.value);

            Click("bg/btnClearData");
            Click("UIPromptBool/bg/btnConfirm");
            Assert.Contains("清理记录成功！", Prompts());
            Assert.True(PlayerData.isNewPlayer);
            // The data is back to a new player's: 200 coins, only map 1 and its name on the lobby.
            Assert.Equal(200, PlayerData.coin.value);
            Assert.Equal(new[] { 1 }, PlayerData.allMapLevel.maps.Select(m => m.mapId));
            Assert.Equal("幽暗森林", TextOf("UIMain/center/uiMapName"));

            RestartIntoLobby();
            // On the next run the player is no longer new, while the cleared coin value stays
            // saved.
            Assert.False(PlayerData.isNewPlayer);
            Assert.Equal(200, PlayerData.coin.value);
        }

        [Fact]
        public void ContactButtonOpensTheConfiguredAddress()
        {
            EnterLobby();
            // The list is cleared so only this click's opening is counted.
            Application.OpenedUrls.Clear();
            Click("center/textContactInfo/btnJoinQQGroup");
            // Exactly one URL opens, the configured one.
            Assert.Equal(new[] { GameSettings.Instance.gm_contactInfo_urlStr }, Application.OpenedUrls);
        }
    }
}
