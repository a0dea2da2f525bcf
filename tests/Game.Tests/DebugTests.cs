using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DebugTests : GameTest
    {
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
            EnterLobby();
            Assert.Empty(Engine.GuiButtons);
            Assert.False(Shown("debug/btnClearConfigs"));

            InMode(RuntimeMode.Debug, () =>
            {
                Restart();
                PlayerIdentityManagerSignIn();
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
                Assert.Equal("32_32_1", PlayerPrefs.GetString("ChangeTimeScale_Position"));
            });
        }

        [Fact]
        public void ConfigCheckLogsTheFirstMap()
        {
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
                File.WriteAllText(mapFile, File.ReadAllText(mapFile).Replace(ConfigManager.Maps[1].mapName, "测试地图"));
                Click("debug/btnReloadConfigs");
                Assert.Contains("加载测试配置序列化成功", Prompts());
                Assert.Equal("测试地图", ConfigManager.Maps[1].mapName);

                File.WriteAllText(mapFile, "[{");
                Click("debug/btnReloadConfigs");
                Assert.Contains("加载测试配置异常，请检查最后修改的内容", Prompts());

                Click("debug/btnClearConfigs");
                Assert.Contains("清理了测试配置", Prompts());
                Assert.False(Directory.Exists(Path.GetDirectoryName(mapFile)));
            });
        }

        private static void PlayerIdentityManagerSignIn()
        {
            UnityEngine.PlayerIdentity.PlayerIdentityManager.SignIn("tester");
            Click("btnEnterGame");
        }
    }
}
