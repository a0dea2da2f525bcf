/*
 * Drives the equipment bag, the wear and strip actions, the details view and the intensify view
 * through simulated clicks and holds. It checks both the on-screen text, parsed from Engine.Dump
 * lines, and the PlayerData stores behind it. Each test starts from EnterLobbyWithEmptyBag so
 * stacks left by an earlier test in the same process cannot leak in. Tests that end with
 * RestartIntoLobby reload from PlayerPrefs, which proves the change was saved and not only held in
 * memory.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EquipTests : GameTest
    {
        /// <summary>
        /// The first bag entry sits under the plain "slot" object, while later entries sit under
        /// "slot(Clone)", which is how the stones are reached further down.
        /// </summary>
        private const string FirstIcon = "UIEquipList/equipSlotParent/slot/equipPointOffset/equipBaseUI(Clone)";
        /// <summary>
        /// Holding Materials + "/slot" hits the first material, the stones; any other material has
        /// to be reached through Child.
        /// </summary>
        private const string Materials = "UIEquipIntensify/view/consumablesBg/Scroll View/Viewport/equipSlotParent";
        /// <summary>
        /// This is the confirm button inside the intensify view, not the details view's
        /// btnEquipIntensify that opens the view.
        /// </summary>
        private const string Intensify = "UIEquipIntensify/view/opLayout/btnEquipIntensify";

        /// <summary>Enters the lobby as a new player; the bag is static and a test run is one process.</summary>
        private void EnterLobbyWithEmptyBag()
        {
            // Both stores are cleared before EnterLobby, so the screens it builds start from empty
            // stores.
            PlayerData.allEquips.ClearAllEquips();
            PlayerData.allItems.ClearAll();
            EnterLobby();
        }

        /// <summary>The icons (equipId, or the stone's sprite) that the bag shows, in order.</summary>
        private static string[] BagIcons()
        {
            // The + 7 skips the seven characters of "sprite=", so each result runs from the sprite
            // name to the end of the dump line.
            return Engine.Dump().Split('\n')
                .Where(l => l.Contains("/UIEquipList/") && l.Contains("/imgEquipIcon"))
                .Select(l => l.Substring(l.IndexOf("sprite=") + 7)).ToArray();
        }

        private static string[] EffectRows()
        {
            // The result is the text after the first quote, with trailing quotes trimmed; for
            // example, a param line ending in "防御: +10" gives 防御: +10.
            return Engine.Dump().Split('\n')
                .Where(l => l.Contains("UIEquipInfo/view/equipParamsUI/param") && l.Contains("\""))
                .Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')).ToArray();
        }

        /// <summary>The path of child i of a list; clones share one name, so the child is named after its place first.</summary>
        private static string Child(string parent, int i)
        {
            // This renames the live scene object. A path built from the parent alone would match
            // any of the same-named clones, and the unique name lets later Engine calls reach
            // child i.
            Find(parent).transform.GetChild(i).name = "child" + i;
            return parent + "/child" + i;
        }

        /// <summary>
        /// Single throws unless exactly one stack with itemID 1 exists, so any call site also
        /// asserts that the stones were not split into two stacks.
        /// </summary>
        private static int Stones() => PlayerData.allItems.items.Single(i => i.itemID == 1).itemCount;

        [Fact]
        public void BagListsHeldEquipmentAndItemsFilteredByTabAndHero()
        {
            EnterLobbyWithEmptyBag();
            PlayerData.allEquips.AddEquip(1);
            PlayerData.allEquips.AddEquip(6);
            PlayerData.allEquips.AddEquip(13);
            // AddEquip returns the stack, and setting its count to 0 checks that empty stacks stay
            // out of the bag.
            PlayerData.allEquips.AddEquip(2).equipCount = 0;
            PlayerData.allItems.AddItem(1, 5);
            Click("bottom/btnEquip");
            // 狂战巨斧 (13) belongs to hero 2 and the lobby bag is for no hero; none of 布甲 (2) is left.
            Assert.Equal(new[] { "1", "6", "qianghuashi" }, BagIcons());
            // In Release mode the debug helper list is not shown; the debug test below checks the
            // other case.
            Assert.False(Shown("UIEquipList/testEquipListHelp"));
            Click("tabParent/tab2");
            Assert.Equal(new[] { "6" }, BagIcons());
            Click("tabParent/tab0");
            Assert.Equal(3, BagIcons().Length);

            // Hero 2's weapon slot lists the weapons for any hero and its own.
            PlayerData.allHero.AddHero(2);
            // The hero was added after the lobby was built, so the runtime data is rebuilt before
            // the hero screen reads it.
            PlayerData.InitRuntimeData();
            PlayerData.currentSelectedHeroID = 2;
            Click("bottom/btnHero");
            Click("equipPoints/slot1");
            Assert.Equal(new[] { "1", "13" }, BagIcons());
            // Opened from a hero's slot, the list is fixed to that slot's kind, so this tab's
            // toggle cannot be used.
            Assert.False(Find("tabParent/tab1").GetComponent<UnityEngine.UI.Toggle>().IsInteractable());
        }

        [Fact]
        public void WearingFromAnEmptySlotMovesOneOfTheStackOntoTheHeroAndSurvivesARestart()
        {
            EnterLobbyWithEmptyBag();
            // The two identical adds merge into one stack of 2, which is why one stack with count
            // 1 remains after wearing.
            PlayerData.allEquips.AddEquip(5, 1, 20);
            PlayerData.allEquips.AddEquip(5, 1, 20);
            Click("bottom/btnHero");
            // Hero 1's base attack is 50 before anything is worn.
            Assert.Equal("攻击：50", TextOf("viewHeroDetails/textAtk"));
            Click("equipPoints/slot1");
            Click(FirstIcon);
            Assert.Equal("铁剑", TextOf("UIEquipInfo/view/textEquipName"));
            Click("UIEquipInfo/view/opLayout/btnEquipWear");
            Assert.False(Shown("UIEquipInfo"));
            Assert.False(Shown("UIEquipList"));

            // 铁剑 adds 10 attack; the hero's copy keeps the star level and exp.
            Assert.Equal("攻击：60", TextOf("viewHeroDetails/textAtk"));
            // The bag stack went from 2 to 1; only one piece moved onto the hero.
            Assert.Equal(1, PlayerData.allEquips.equips.Single().equipCount);
            PlayerData_Equip worn = PlayerData.allHero.GetHero(1).heroEquips.Single();
            Assert.Equal((5, 1, 20, 1), (worn.equipID, worn.starLv, worn.starExp, worn.equipCount));

            RestartIntoLobby();
            Assert.Equal(1, PlayerData.allEquips.equips.Single().equipCount);
            Assert.Equal(5, PlayerData.allHero.GetHero(1).heroEquips.Single().equipID);
            // The lobby data rebuilt after the restart still counts the worn sword's +10.
            Assert.Equal(60, PlayerData.GetHeroLobbyData(1).lastData.atk);
        }

        [Fact]
        public void TakingOffPutsTheItemBackWithItsStarsAndExpAndSurvivesARestart()
        {
            EnterLobbyWithEmptyBag();
            PlayerData.allEquips.AddEquip(5);
            // The worn, starred copy is put on the hero directly, and InitRuntimeData folds its
            // +10 into the shown attack.
            PlayerData.allHero.GetHero(1).heroEquips.Add(new PlayerData_Equip { equipID = 5, equipType = 1, starLv = 2, starExp = 15, equipCount = 1 });
            PlayerData.InitRuntimeData();
            Click("bottom/btnHero");
            Assert.Equal("攻击：60", TextOf("viewHeroDetails/textAtk"));
            Click("equipPoints/slot1");
            // A filled slot opens the details with strip instead of wear.
            Assert.False(Shown("UIEquipInfo/view/opLayout/btnEquipWear"));
            Click("UIEquipInfo/view/opLayout/btnEquipStrip");
            Assert.Equal("攻击：50", TextOf("viewHeroDetails/textAtk"));
            Assert.Empty(PlayerData.allHero.GetHero(1).heroEquips);

            RestartIntoLobby();
            Assert.Empty(PlayerData.allHero.GetHero(1).heroEquips);
            // A separate stack from the unstarred one already in the bag.
            Assert.Equal(new[] { (0, 0, 1), (2, 15, 1) }, PlayerData.allEquips.equips.Select(e => (e.starLv, e.starExp, e.equipCount)));
        }

        [Fact]
        public void DetailsShowTheNameAndEffectsWithTheOnesAboveTheStarLevelInactive()
        {
            EnterLobbyWithEmptyBag();
            // The returned stack is kept so its star level can be changed in place later.
            PlayerData_Equip amulet = PlayerData.allEquips.AddEquip(15, 1, 0);
            PlayerData.allItems.AddItem(1, 3);
            Click("bottom/btnEquip");
            Click(FirstIcon);
            Assert.Equal("守护护符", TextOf("UIEquipInfo/view/textEquipName"));
            // At star 0 the first two effects are active and the last two carry the inactive
            // suffix.
            Assert.Equal(new[] { "生命上限: +15.00%", "防御: +10", "吸血: +5<color=#03D5E6>（未激活）</color>", "减伤: +5<color=#03D5E6>（未激活）</color>" }, EffectRows());
            Assert.True(Shown("UIEquipInfo/view/opLayout/btnEquipIntensify"));
            Assert.False(Shown("UIEquipInfo/view/opLayout/btnEquipWear"));
            Click("UIEquipInfo/btnCloseBg");

            // At its quality's maxStar (5) every effect is on and it can't be intensified.
            amulet.starLv = 5;
            // Reopening the details reads the changed star level from the same stack object.
            Click(FirstIcon);
            Assert.DoesNotContain(EffectRows(), r => r.Contains("（未激活）"));
            Assert.False(Shown("UIEquipInfo/view/opLayout/btnEquipIntensify"));
            Click("UIEquipInfo/MainTop/btnClose");

            // The second bag entry is the stack of stones.
            Click("UIEquipList/equipSlotParent/slot(Clone)/equipPointOffset/equipBaseUI(Clone)");
            Assert.Equal("强化石", TextOf("UIEquipInfo/view/textEquipName"));
            // The stones have no effect rows and cannot be intensified.
            Assert.Empty(EffectRows());
            Assert.False(Shown("UIEquipInfo/view/opLayout/btnEquipIntensify"));
        }

        [Fact]
        public void IntensifyNeedsMaterialAndCoinThenRaisesAStarAndReturnsTheSurplusAsStones()
        {
            EnterLobbyWithEmptyBag();
            PlayerData.allEquips.AddEquip(1);
            PlayerData.allItems.AddItem(1, 5);
            // 29 coins is one short of the 30 that star 1 needs.
            PlayerData.coin.value = 29;
            Click("bottom/btnEquip");
            Click(FirstIcon);
            Click("UIEquipInfo/view/opLayout/btnEquipIntensify");
            // Confirming with no material selected only prompts and changes nothing.
            Click(Intensify);
            Assert.Contains("请长按材料或装备增加强化经验！", Prompts());

            // Holding adds 1, 2, 2, 3… stones a beat: all 5 (50 exp) for star 1's 30 exp at 1 coin each.
            Engine.Hold(Materials + "/slot", 0.35f);
            // All 5 held stones are selected, out of the 5 owned.
            Assert.Equal("5/5", TextOf(Materials + "/slot/textEquipCount"));
            Assert.Equal("-30", TextOf("UIEquipIntensify/view/costLayout/textCoin"));
            Click(Intensify);
            Assert.Contains("<color=red>金币不足</color>！", Prompts());
            // The refused attempt consumed no stones.
            Assert.Equal(5, Stones());

            // 29 + 171 = 200 coins, and paying 30 leaves 170.
            PlayerData.coin.Add(171);
            Click(Intensify);
            // 50 exp from five stones minus 30 for star 1 leaves 20 surplus, returned as 2 stones
            // at 10 exp each; 5 − 5 + 2 = 2 in the bag.
            Assert.Contains("强化成功，多余经验返还为强化石:2个！", Prompts());
            Assert.Equal(170, PlayerData.coin.value);
            Assert.Equal(2, Stones());
            Assert.Equal("当前等级：1", TextOf("starExpBg/textEquipCurrentStarLv"));
            Click("UIEquipIntensify/MainTop/btnClose");
            Assert.Equal(new[] { "1", "qianghuashi" }, BagIcons());

            RestartIntoLobby();
            // The intensified piece moved to its own star-1 stack and left the star-0 stack at
            // count 0, which is why the bag showed equipment 1 only once.
            Assert.Equal(new[] { (0, 0), (1, 1) }, PlayerData.allEquips.equips.Select(e => (e.starLv, e.equipCount)));
            Assert.Equal(2, Stones());
            Assert.Equal(170, PlayerData.coin.value);
        }

        [Fact]
        public void IntensifyExpCountsStonesAndAStarredSpareOnceAndItsRefundIsPaidNotCharged()
        {
            EnterLobbyWithEmptyBag();
            // The ring is at star 3 with 0 exp. The two spares below merge into one star-1 stack
            // of 2 with 5 exp.
            PlayerData_Equip ring = PlayerData.allEquips.AddEquip(12, 3, 0);
            PlayerData.allEquips.AddEquip(5, 1, 5);
            PlayerData.allEquips.AddEquip(5, 1, 5);
            PlayerData.allItems.AddItem(1, 5);
            Click("bottom/btnEquip");
            Click(FirstIcon);
            Click("UIEquipInfo/view/opLayout/btnEquipIntensify");
            // Reset clears any material selection before the holds.
            Click("view/opLayout/btnReset");
            Assert.Contains("重置强化材料数量成功", Prompts());

            // A short hold covers one beat, so 1 stone for 10 exp.
            Engine.Hold(Materials + "/slot", 0.05f);
            // A spare at star 1 counts once: 20 base + 30 spent on star 0 + 5 exp, refunding that in coin and a tenth in diamonds.
            string spare = Child(Materials, 1);
            // Even with 2 in the stack and a long hold, the starred spare is taken once, so it
            // shows 1/1.
            Engine.Hold(spare, 0.35f);
            Assert.Equal("1/1", TextOf(spare + "/textEquipCount"));
            // 10 from the stone plus 55 from the spare gives 65 exp. The spare's 55 comes back as
            // 55 coin and a tenth of it, 5.5, as 5 diamonds.
            Assert.Equal("材料提供经验：65,金币：55,钻石：5", TextOf("UIEquipIntensify/view/textConsumablesExp"));
            // Star 3 charges 2 coin and 0.05 diamond an exp: 130 coin and 3.25 diamonds less the refund.
            Assert.Equal("-75", TextOf("UIEquipIntensify/view/costLayout/textCoin"));
            // 5 refunded minus 3.25 charged is 1.75 diamonds, shown as +1, a net gain.
            Assert.Equal("+1", TextOf("UIEquipIntensify/view/costLayout/textDiamond"));

            Click(Intensify);
            // A new player's 200 coins minus the net 75.
            Assert.Equal(125, PlayerData.coin.value);
            // The new player's 10 diamonds plus the net 1.
            Assert.Equal(11, PlayerData.diamond.value);
            // 65 exp is below the 200 that star 3 needs, so the star level stays 3.
            Assert.Equal((3, 65), (ring.starLv, ring.starExp));
            // 5 stones minus the 1 that was used.
            Assert.Equal(4, Stones());
            // The spare stack went from 2 to 1.
            Assert.Equal(1, PlayerData.allEquips.equips.Single(e => e.equipID == 5).equipCount);
            Assert.Equal("(65+0)/200", TextOf("starExpBg/textEquipExp"));
        }

        [Fact]
        public void DebugListHelperAddsTheChosenEquipmentToTheBag()
        {
            // Debug mode is set before the game starts so the helper list is built. The finally
            // block puts the shared setting back for later tests.
            GameSettings.Instance.Mode = RuntimeMode.Debug;
            try
            {
                EnterLobbyWithEmptyBag();
                Click("bottom/btnEquip");
                Assert.Equal("木剑", TextOf("testEquipListHelp/paramParent/item"));
                Click("testEquipListHelp/paramParent/item");
                // One click on the helper entry adds exactly one piece of that equipment.
                Assert.Equal(1, PlayerData.allEquips.equips.Single(e => e.equipID == 1).equipCount);
                Assert.Equal(new[] { "1" }, BagIcons());
            }
            finally
            {
                GameSettings.Instance.Mode = RuntimeMode.Release;
                // As a start in Release does: drops the config copies and the folder path it keeps, which is this test's.
                TestCanChangeConfig.ClearDeleteTestConfigFiles();
            }
        }
    }
}
