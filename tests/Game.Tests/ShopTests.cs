/*
 * Drives the shop, CD-key, achievement and interrupted-battle reward screens through the inherited
 * click, text and prompt helpers, then checks both the screens and the saved player data. Many
 * tests restart into the lobby partway through, which proves that a change was saved and not only
 * held in memory. Because rewards involve random rolls, most tests check ranges or either-or
 * outcomes rather than exact values. Several tests edit shop or cache fields directly and then
 * reopen a screen, which skips long chains of real claims.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PlayerIdentity;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        /// <summary>
        /// The expected starting count label for each shop row, indexed by row number. Index 0 is
        /// unused because rows run from 1 to 4. Rows 1 and 2 allow five claims a day, and rows 3
        /// and 4 allow three.
        /// </summary>
        private static readonly string[] Limits = { "", "(0/5)", "(0/5)", "(0/3)", "(0/3)" };

        /// <summary>Accepts the ad offer of a shop row; the ad stand-in rewards on the frame after.</summary>
        private static void WatchAdFor(int row)
        {
            // Skips the real ad by clicking its button and confirming the prompt.
            Click("itemParent/" + row + "/btnAdGet");
            Click("UIPromptAD/bg/btnConfirm");
            // Without this wait the assertions would run before the delayed reward has been added.
            Engine.Wait(0.2f);
        }

        /// <summary>
        /// A millisecond timestamp shifted by the given number of days. Passing -1 puts the last
        /// claim on the previous day, which makes the counts reset; passing +1 puts it in the
        /// future, which the shop treats as a clock fault.
        /// </summary>
        private static long Now(double days) => TimeSpanHelp.GetTimeStampMilliseconds(DateTime.Now.AddDays(days));

        /// <summary>The equipment and item icons a screen shows.</summary>
        private static int Icons(string screen) => Engine.Dump().Split('\n').Count(l => l.Contains("/" + screen + "/") && l.Contains("/imgEquipIcon"));

        [Fact]
        public void ShopAdGrantsTheMultipliedRewardCountsItAndStopsAtTheDailyLimit()
        {
            EnterLobby();
            Click("center/btnOpenShop");
            for (int row = 1; row <= 4; row++)
            {
                Assert.Equal(Limits[row], TextOf("itemParent/" + row + "/btnAdGet/textGetCount"));
            }
            WatchAdFor(2);
            int[] first = ConfigManager.Shops[2].firstBonusRate;
            // A new player starts with 200 coins, so anything above that is this claim's reward.
            long gained = PlayerData.coin.value - 200;
            // The coin row pays 100 times a whole multiplier. For example, a multiplier of 3
            // raises the coins to 500, so gained is 300 and gained / 100 is 3. That value must lie
            // inside the first-claim range.
            Assert.Equal(0, gained % 100);
            Assert.InRange(gained / 100, first[0], first[1]);
            Assert.Equal("奖励已x" + gained / 100 + "倍", TextOf("UIShopGetResult/bg/textAwardMultiplyingPower"));
            Assert.Equal(gained.ToString(), TextOf("UIShopGetResult/bg/AssetUI/coinBg/textCoin"));
            Assert.Equal("(1/5)", TextOf("itemParent/2/btnAdGet/textGetCount"));
            // Claiming through an ad also counts toward the total number of ads watched, which the
            // achievements use.
            Assert.Equal(1, PlayerData.lookAdCount);
            Click("UIShopGetResult/bg/btnOk");

            // Sets the count to the limit directly instead of claiming five times. Clicking then
            // shows a prompt, and the ad confirmation never opens.
            PlayerData.shops.Get(2).getCount = 5;
            Click("itemParent/2/btnAdGet");
            Assert.Contains("该奖励领取已达到今日上限！~", Prompts());
            Assert.False(Shown("UIPromptAD"));

            RestartIntoLobby();
            // Only the claimed count of 1 was saved; the 5 written straight into memory is lost on
            // restart.
            Assert.Equal(1, PlayerData.shops.Get(2).getCount);
            // Moving the last claim back one day makes the next shop opening reset every row's
            // count to 0.
            PlayerData.shops.lastGetTime = Now(-1);
            Click("center/btnOpenShop");
            Assert.Equal("(0/5)", TextOf("itemParent/2/btnAdGet/textGetCount"));
        }

        [Fact]
        public void MultiplierIsForcedOnFirstClaimAndAfterAMissStreakAndEquipmentHoldsOneGold()
        {
            EnterLobby();
            Click("center/btnOpenShop");
            PlayerData_Shop diamonds = PlayerData.shops.Get(3);
            // A nonzero count means this is not the first claim. A streak one short of the maximum
            // then forces the multiplier, and the prompt shows 100%.
            diamonds.getCount = 1;
            diamonds.notGetBonusCount = ConfigManager.Shops[3].bonusMaxTimes - 1;
            AssetManager.Instance.Open<UIShop>();
            Assert.Equal("100%概率多倍奖励", TextOf("itemParent/3/textShopBonusPrompt"));
            WatchAdFor(3);
            // 10 starting diamonds plus a base of 10 at the forced x2 gives 30, and winning the
            // bonus resets the streak.
            Assert.Equal(10 + 10 * 2, PlayerData.diamond.value);
            Assert.Equal(0, diamonds.notGetBonusCount);

            // An ordinary claim: x1 lengthens the streak, a won bonus (x2) ends it.
            diamonds.notGetBonusCount = 0;
            AssetManager.Instance.Open<UIShop>();
            Assert.Equal("20%概率多倍奖励", TextOf("itemParent/3/textShopBonusPrompt"));
            WatchAdFor(3);
            // 30 is the total after the forced claim above.
            long gained = PlayerData.diamond.value - 30;
            Assert.True(gained == 10 && diamonds.notGetBonusCount == 1 || gained == 20 && diamonds.notGetBonusCount == 0);
            // That was the third claim of row 3, whose limit is 3, so the prompt switches to the
            // used-up text.
            Assert.Equal("今日次数已用光", TextOf("itemParent/3/textShopBonusPrompt"));

            int[] rate = ConfigManager.Shops[4].firstBonusRate;
            for (int day = 0; day < 5; day++)
            {
                // Each pass clears the equipment and moves the last claim back a day, so every
                // pass is a first claim of a new day. The loop gives five seeded draws.
                PlayerData.allEquips.ClearAllEquips();
                PlayerData.shops.lastGetTime = Now(-1);
                AssetManager.Instance.Open<UIShop>();
                WatchAdFor(4);
                List<PlayerData_Equip> got = PlayerData.allEquips.equips;
                Assert.InRange(got.Sum(e => e.equipCount), rate[0], rate[1]);
                // At most one piece of quality 4 or higher may appear in a single claim.
                Assert.True(got.Where(e => e.GetConfig().quality >= 4).Sum(e => e.equipCount) <= 1);
                Assert.All(got, e => Assert.Contains(e.equipID, ConfigManager.Shops[4].equipIds));
                // The result screen shows one icon for each piece gained.
                Assert.Equal(got.Sum(e => e.equipCount), Icons("UIShopGetResult"));
            }

            // A last claim in the future triggers the time-fault prompt and blocks the reset, so
            // the count from the final loop pass stays at 1/3.
            PlayerData.shops.lastGetTime = Now(1);
            AssetManager.Instance.Open<UIShop>();
            Assert.Contains("时间异常！", Prompts());
            Assert.Equal("(1/3)", TextOf("itemParent/4/btnAdGet/textGetCount"));
        }

        [Fact]
        public void CurrencyPlusOpensTheShopInRelease()
        {
            EnterLobby();
            Click("TopAssetUI/Exp/btnAddExp");
            Assert.True(Shown("UIShop/itemParent/1/btnAdGet"));
            // Opening the shop from the plus button grants nothing, so experience stays at the
            // starting 200.
            Assert.Equal(200, PlayerData.exp.value);
        }

        [Fact]
        public void CdKeyNeedsAKnownCodeAndPaysOnce()
        {
            EnterLobby();
            Click("center/btnOpenShop");
            Click("UIShop/btnOpenCDKey");
            Click("UICDKey/bg/btnConfirm");
            // An empty code is rejected before any lookup.
            Assert.Contains("请先输入兑换码", Prompts());
            Engine.Type("UICDKey/bg/inputField_CDKey", "NOSUCHKEY");
            Click("UICDKey/bg/btnConfirm");
            Assert.Contains("<color=red>该兑换码不存在！</color>", Prompts());

            Engine.Type("UICDKey/bg/inputField_CDKey", "newHero");
            Click("UICDKey/bg/btnConfirm");
            Assert.Equal("恭喜获得新手礼包", TextOf("UICDKeyAward/bg/textTitle"));
            Assert.Equal("20", TextOf("UICDKeyAward/bg/AssetUI/Diamond/textDiamond"));
            // Each value is the starting amount plus the pack: 200 + 200 experience, 200 + 200
            // coins and 10 + 20 diamonds.
            Assert.Equal((400, 400, 30), (PlayerData.exp.value, PlayerData.coin.value, PlayerData.diamond.value));
            Assert.Equal(new[] { 1, 2 }, PlayerData.allEquips.equips.Select(e => e.equipID));
            Assert.Equal(5, PlayerData.allItems.items.Single(i => i.itemID == 1).itemCount);
            // Two equipment icons and one icon for the item stack.
            Assert.Equal(3, Icons("UICDKeyAward"));
            Click("UICDKeyAward/bg/btnReceiveAward");
            Assert.False(Shown("UICDKeyAward"));

            RestartIntoLobby();
            Click("center/btnOpenShop");
            Click("UIShop/btnOpenCDKey");
            // The upper-case form still matches the used code, so the lookup ignores case and the
            // code pays only once.
            Engine.Type("UICDKey/bg/inputField_CDKey", "NEWHERO");
            Click("UICDKey/bg/btnConfirm");
            Assert.Contains("该兑换码已经使用过了~", Prompts());
            Assert.Equal(30, PlayerData.diamond.value);
            Assert.False(Shown("UICDKeyAward"));
        }

        [Fact]
        public void ClaimingAReachedAchievementPaysOnceAndShowsTheNextOfItsChain()
        {
            EnterLobby();
            Assert.False(Shown("bottom/btnAchievement/redDot"));
            Click("center/btnOpenShop");
            // One ad reaches the first target of the ad achievement, type 6, which lights the red
            // dot.
            WatchAdFor(1);
            Assert.True(Shown("bottom/btnAchievement/redDot"));
            long diamonds = PlayerData.diamond.value;

            Click("bottom/btnAchievement");
            Assert.Equal("进度：1/1", TextOf("item6/progressBg/textProgressValue"));
            Click("item6/btnGet");
            Assert.Equal(diamonds + 5, PlayerData.diamond.value);
            Assert.Equal("5", TextOf("UIAchievementGetResult/bg/AssetUI/diamondBg/textDiamond"));
            Assert.Equal("广告常客", TextOf("item6/TitleBg/textTaskTitle"));
            // After the claim, the same slot moves on to the next achievement in the chain, which
            // needs five ads.
            Assert.Equal("进度：1/5", TextOf("item6/progressBg/textProgressValue"));
            Assert.Equal("未达成", TextOf("item6/btnGet/text_btnGet"));
            Assert.False(Shown("bottom/btnAchievement/redDot"));

            RestartIntoLobby();
            // The claimed task id is saved, so the claim is not offered again after a restart.
            Assert.Equal(new[] { 601 }, PlayerData.allEquips.achievements.Single(a => a.taskType == 6).getAwardTaskIDs);
            Assert.Equal(diamonds + 5, PlayerData.diamond.value);
        }

        [Fact]
        public void AchievementProgressIsCountedPerTypeAndAFinishedChainSaysSo()
        {
            StartGame();
            // Seeds progress directly and saves it, then signs in and enters the game so that the
            // achievement screen reads the loaded data.
            PlayerData.allMapLevel.GetMap(1).succeedMaxLayer = 4;
            PlayerData.allMapLevel.GetMap(1).succeedLevelCount = 1;
            PlayerData.allMapLevel.AddMap(2).succeedLevelCount = 2;
            PlayerData.allHero.AddHero(2);
            PlayerData.allHero.GetHero(2).heroLv = 3;
            PlayerData.allEquips.AddEquip(1, 1);
            PlayerData.allEquips.AddEquip(1, 1);
            PlayerData.allEquips.AddEquip(2, 0);
            PlayerData.allHero.GetHero(1).heroEquips.Add(new PlayerData_Equip { equipID = 3, starLv = 2, equipCount = 1 });
            PlayerData.lookAdCount = 7;
            PlayerData.Save(true);
            PlayerIdentityManager.SignIn("tester");
            Click("btnEnterGame");
            Assert.True(Shown("bottom/btnAchievement/redDot"));

            Click("bottom/btnAchievement");
            // The type 1 entry shows map 1's highest cleared layer, 4, and the type 6 entry shows
            // the ads watched, 7.
            string[] expected = { "进度：4/3", "进度：2/1", "进度：2/2", "进度：4/3", "进度：3/1", "进度：7/1" };
            for (int type = 1; type <= 6; type++)
            {
                Assert.Equal(expected[type - 1], TextOf("item" + type + "/progressBg/textProgressValue"));
            }
            Assert.Equal("在地图1中通过第3层", TextOf("item1/textTaskInfo"));

            Click("item2/btnGet");
            // Two claims use up type 2, whose progress of 2 passes both of its targets. The chain
            // then shows the finished text, hides the button, and the rewards include equipment 5
            // and 12.
            Click("item2/btnGet");
            Assert.Equal("<color=#B4B4B4>该类型成就已经全部完成！</color>", TextOf("item2/textTaskInfo"));
            Assert.False(Shown("item2/btnGet"));
            Assert.Contains(PlayerData.allEquips.equips, e => e.equipID == 5);
            Assert.Contains(PlayerData.allEquips.equips, e => e.equipID == 12);
        }

        [Fact]
        public void InterruptedBattleRewardIsOfferedAtSixtyPercentAndPaidOnce()
        {
            StartGame();
            PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas
            {
                isCanGet = true, lastTime = Now(0), exp = 101, coin = 55, diamond = 9,
                equipIds = new List<int> { 12 * 100000 + 3 }, itemIds = new List<int> { 1 * 100000 + 7 }
            };
            PlayerData.Save(true);
            RestartIntoLobby();
            // The popup appears only after a delay, so it is not visible straight after the
            // restart.
            Assert.False(Shown("UIBattleErrorAward"));
            Engine.Wait(1.6f);
            // Each value is 60% rounded down: 55 becomes 33, 101 becomes 60 (from 60.6), and 9
            // becomes 5 (from 5.4).
            Assert.Equal("33", TextOf("UIBattleErrorAward/bg/AssetUI/Coin/textCoin"));
            Assert.Equal("60", TextOf("UIBattleErrorAward/bg/AssetUI/Exp/textExp"));
            Assert.Equal("5", TextOf("UIBattleErrorAward/bg/AssetUI/Diamond/textDiamond"));
            Assert.InRange(Icons("UIBattleErrorAward"), 1, 2);

            Click("UIBattleErrorAward/bg/btnReceiveAward");
            Assert.Contains("<color=yellow>领取成功！</color>", Prompts());
            Assert.Equal("已领取", TextOf("bg/btnReceiveAward/btnReceiveAward_Text"));
            // Each value adds the 60% share to the starting amount: 200 + 60, 200 + 33 and 10 + 5.
            Assert.Equal((260, 233, 15), (PlayerData.exp.value, PlayerData.coin.value, PlayerData.diamond.value));
            // 7 items at 60% gives 4.2, which rounds down to 4.
            Assert.Equal(4, PlayerData.allItems.items.Single().itemCount);
            Assert.InRange(PlayerData.allEquips.equips.Sum(e => e.equipCount), 0, 1);

            RestartIntoLobby();
            Engine.Wait(1.6f);
            // Once the reward has been claimed and saved, the restart offers it no more.
            Assert.False(Shown("UIBattleErrorAward"));
            Assert.Equal(233, PlayerData.coin.value);
        }

        [Fact]
        public void RecoveredRewardKeepsSixtyPercentOfItemsAndAtMostOneEquip()
        {
            EnterLobby();
            PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas
            {
                isCanGet = true,
                equipIds = new List<int> { 5 * 100000 + 4, 9 * 100000 + 2 },
                itemIds = new List<int> { 1 * 100000 + 1, 2 * 100000 + 10 }
            };
            for (int i = 0; i < 10; i++)
            {
                AssetManager.Instance.Open<UIBattleErrorAward>();
                UIBattleErrorAward award = AssetManager.Instance.GetUI<UIBattleErrorAward>();
                // Item 1 with count 1 becomes 0.6, which rounds down to 0 and is dropped. Item 2
                // with count 10 becomes 6.
                Assert.Equal(new[] { (2, 6) }, award.last_GetItems.items.Select(it => (it.itemID, it.itemCount)));
                Assert.InRange(award.last_GetEquips.equips.Sum(e => e.equipCount), 0, 1);
            }
            // The one equip comes with a 60 % chance, not a roll for each of the two.
            UIBattleErrorAward shown = AssetManager.Instance.GetUI<UIBattleErrorAward>();
            int paid = 0;
            for (int i = 0; i < 1000; i++)
            {
                shown.UpdateLastEquipAndItems();
                paid += shown.last_GetEquips.equips.Sum(e => e.equipCount);
            }
            // Over 1000 rerolls, the average number of equipment pieces per batch must stay
            // between 0.5 and 0.7.
            Assert.InRange(paid / 1000.0, 0.5, 0.7);

            // Once claimed, a later batch shown on the same screen can be claimed too.
            Engine.Step();
            Click("UIBattleErrorAward/bg/btnReceiveAward");
            PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas { isCanGet = true, coin = 10 };
            AssetManager.Instance.Open<UIBattleErrorAward>();
            Click("UIBattleErrorAward/bg/btnReceiveAward");
            // The first batch paid no coins. The second pays 10 at 60%, which is 6, so the total
            // is 200 + 6.
            Assert.Equal(206, PlayerData.coin.value);

            // With the flag cleared, opening the screen shows nothing.
            PlayerData.cacheBattleAwardDatas.isCanGet = false;
            AssetManager.Instance.Open<UIBattleErrorAward>();
            Assert.False(Shown("UIBattleErrorAward"));
        }
    }
}
