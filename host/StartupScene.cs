// The startup scene as the scene file held it, built in code: the engine's part, no game logic.
using System.Reflection;
using UnityEngine;
using UnityEngine.PlayerIdentity.UI;
using UnityEngine.UI;

namespace Host
{
    public static class StartupScene
    {
        /// <summary>Launch with its serialized fields, the sign-in objects, the enter-game button wired to Launch, a MessengerHelper and the Debug-mode time-scale window.</summary>
        public static Launch Build()
        {
            new GameObject("MessengerHelper").AddComponent<MessengerHelper>();

            var canvas = new GameObject("LoginCanvas");
            canvas.AddComponent<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

            var loginStatus = new GameObject("LoginStatus");
            loginStatus.transform.SetParent(canvas.transform, false);
            loginStatus.AddComponent<LoginStatusController>();

            var enterGame = new GameObject("btnEnterGame");
            enterGame.transform.SetParent(loginStatus.transform, false);
            var label = new GameObject("Text");
            label.transform.SetParent(enterGame.transform, false);
            label.AddComponent<Text>().text = "进入游戏";
            Button button = enterGame.AddComponent<Button>();

            // Inactive while its fields are set, so that Awake sees them, as when a scene loads.
            var debugTools = new GameObject("DebugTools");
            debugTools.SetActive(false);
            var timeScaleWindow = new GameObject("ChangeTimeScaleOnGUI");
            timeScaleWindow.transform.SetParent(debugTools.transform, false);
            timeScaleWindow.AddComponent<JalleLix.ChangeTimeScaleOnGUI>();
            RuntimeModeShow debugOnly = debugTools.AddComponent<RuntimeModeShow>();
            debugOnly.runtimeMode = RuntimeMode.Debug;
            debugOnly.showObjs.Add(timeScaleWindow);
            debugTools.SetActive(true);

            Launch launch = new GameObject("Launch").AddComponent<Launch>();
            SetField(launch, "isJumpPlayerIdV", false);
            SetField(launch, "playerIdObj_1", loginStatus);
            SetField(launch, "playerIdObj_2", enterGame);
            button.onClick.AddListener(launch.OnClick_btnEnterGame);
            return launch;
        }

        /// <summary>The config check scene: a TestConfig object.</summary>
        public static TestConfig BuildConfigTest()
        {
            return new GameObject("TestConfig").AddComponent<TestConfig>();
        }

        /// <summary>The ad test scene: a camera, a canvas with the ADActionTest panel, and GroMoreExample.</summary>
        public static ADActionTest BuildAdTest()
        {
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            Camera camera = cameraObject.AddComponent<Camera>();

            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            ADActionTest panel = Object.Instantiate(Resources.Load<ADActionTest>("ADActionTest"), canvas.transform, false);

            GroMoreExample example = new GameObject("GroMoreExample").AddComponent<GroMoreExample>();
            SetField(example, "m_Camera", camera);
            SetField(example, "m_Canvas", canvas.GetComponent<Canvas>());
            return panel;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
