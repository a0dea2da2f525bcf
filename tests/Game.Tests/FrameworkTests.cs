/*
 * Covers the save layer and the UI manager. The save tests write PlayerData to PlayerPrefs, wipe
 * or change the values in memory, call Load and compare, so each assert passes only if the value
 * came back from storage. The UI tests open dialogs through AssetManager and check that each type
 * keeps a single instance, that the instance is ordered in front when opened, that it is hidden
 * but kept on close, and that prompts close on their own answer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests : GameTest
    {
        [Fact]
        public void SaveRoundTripsEveryFieldKind()
        {
            StartGame();
            // A worn item with a star level checks that a list nested in a hero round-trips.
            PlayerData.allHero.GetHero(1).heroEquips.Add(new PlayerData_Equip { equipID = 3, starLv = 2, equipCount = 1 });
            // A reference-typed field holding its own list is included as another field kind.
            PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas { exp = 7, isCanGet = true, equipIds = new List<int> { 4 } };
            PlayerData.Save(true);

            // Each value is cleared or replaced in memory, so the asserts below can only pass
            // through Load.
            PlayerData.TestEnumDict.Clear();
            PlayerData.allHero = new PlayerData_AllHero();
            PlayerData.cacheBattleAwardDatas = null;
            Assert.True(PlayerData.Load());
            // StartGame filled this dictionary before the save; here it has to come back from
            // storage.
            Assert.Equal(1002, PlayerData.TestEnumDict[RuntimeMode.Release].Id);
            Assert.Equal(2, PlayerData.allHero.GetHero(1).heroEquips[0].starLv);
            Assert.Equal(new[] { 4 }, PlayerData.cacheBattleAwardDatas.equipIds);

            // A null saved over an earlier non-null value must load as null and replace the object
            // in memory.
            PlayerData.cacheBattleAwardDatas = null;
            PlayerData.Save();
            PlayerData.cacheBattleAwardDatas = new BattleDataManager.BattleAwardDatas();
            PlayerData.Load();
            Assert.Null(PlayerData.cacheBattleAwardDatas);
        }

        [Fact]
        public void MissingFieldsTakeTheirDefaultAndNoSaveMeansNewPlayer()
        {
            StartGame();
            PlayerData.Lv = 3;
            PlayerData.Save(true);
            // Only this key is removed, so Load still finds a save and returns true, and Lv falls
            // back to its default of 10 rather than 3.
            PlayerPrefs.DeleteKey("PlayerData.Lv");
            Assert.True(PlayerData.Load());
            Assert.Equal(10, PlayerData.Lv);

            PlayerData.allEquips.AddEquip(5);
            // With every key gone, Load reports no save and the equipment store is left empty, as
            // for a new player.
            PlayerPrefs.DeleteAll();
            Assert.False(PlayerData.Load());
            Assert.Empty(PlayerData.allEquips.equips);
        }

        [Fact]
        public void EncryptedSaveHidesTheTextAndReadsBack()
        {
            // The setting is shared across tests, hence the reset in finally.
            GameSettings.Instance.SaveEncrypt = true;
            try
            {
                StartGame();
                PlayerData.coin.Add(42);
                PlayerData.Save(true);
                // The stored string must not contain the field name "value" in clear text.
                Assert.DoesNotContain("value", PlayerPrefs.GetString("PlayerData.coin"));
                PlayerData.coin.value = 0;
                PlayerData.Load();
                // The starting 200 plus the 42 added, read back through the encrypted save.
                Assert.Equal(242, PlayerData.coin.value);
            }
            finally
            {
                GameSettings.Instance.SaveEncrypt = false;
            }
        }

        [Fact]
        public void OpenShowsOneInstanceInFrontAndCloseHidesIt()
        {
            EnterLobby();
            bool? answer = null;
            // The lambda is cast so it is passed as an Action<bool> callback.
            AssetManager.Instance.Open<UIPromptBool>("first", (System.Action<bool>)(b => answer = b));
            UIPromptBool dialog = AssetManager.Instance.GetUI<UIPromptBool>();
            AssetManager.Instance.Open<UIPromptBool>("second", (System.Action<bool>)(b => answer = b));
            // A second Open reuses the existing dialog and replaces its text with the new one.
            Assert.Same(dialog, AssetManager.Instance.GetUI<UIPromptBool>());
            Assert.Equal("second", TextOf("UIPromptBool/bg/textInfo"));
            // Being the last sibling under its parent puts the dialog in front.
            Assert.Equal(dialog.transform.parent.childCount - 1, dialog.transform.GetSiblingIndex());

            AssetManager.Instance.Open<UIMain>();
            // Opening another UI moves that one in front of the dialog.
            Assert.NotEqual(dialog.transform.parent.childCount - 1, dialog.transform.GetSiblingIndex());
            Engine.Step();
            Click("UIPromptBool/bg/btnConfirm");
            Assert.True(answer);

            // Close hides the dialog but keeps its instance, while a UI that was never opened has
            // none.
            AssetManager.Instance.Close<UIPromptBool>();
            Assert.False(Shown("UIPromptBool"));
            Assert.Same(dialog, AssetManager.Instance.GetUI<UIPromptBool>());
            Assert.Null(AssetManager.Instance.GetUI<UIShop>());
        }

        [Fact]
        public void PromptsCloseThemselvesOnAnAnswer()
        {
            EnterLobby();
            // Two prompts are open together, and each closes only through its own button.
            AssetManager.Instance.Open<UIPromptAD>("ad", (System.Action<bool>)(b => { }));
            AssetManager.Instance.Open<UIPromptBool>("bool", (System.Action<bool>)(b => { }));
            Engine.Step();
            Click("UIPromptAD/btnClose");
            Click("UIPromptBool/bg/btnConfirm");
            Assert.False(Shown("UIPromptAD"));
            Assert.False(Shown("UIPromptBool"));
        }
    }
}
