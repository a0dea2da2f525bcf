using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.PlayerIdentity;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host does and reads what the screen shows.
    /// </summary>
    public abstract class GameTest : TestScene
    {
        /// <summary>A new run of the program: the startup scene, then a few frames.</summary>
        protected void StartGame()
        {
            // A new process starts with these empty; Launch.Start fills them.
            PlayerData.TestList.Clear();
            PlayerData.TestDict.Clear();
            PlayerData.TestEnumDict.Clear();
            PlayerData.TestStringDict.Clear();
            PlayerIdentityManager.SignOut();
            StartupScene.Build();
            Engine.Step(3);
        }

        /// <summary>Quits and starts again on the same data folder.</summary>
        protected void Restart()
        {
            Engine.Reset();
            PlayerPrefs.Reload();
            StartGame();
        }

        /// <summary>Starts, signs in and enters the lobby.</summary>
        protected void EnterLobby()
        {
            StartGame();
            SignInAndEnter();
        }

        /// <summary>Quits, starts again on the same data and enters the lobby.</summary>
        protected void RestartIntoLobby()
        {
            Restart();
            SignInAndEnter();
        }

        private static void SignInAndEnter()
        {
            PlayerIdentityManager.SignIn("tester");
            Engine.Click("btnEnterGame");
            Engine.Step(3);
        }

        protected static void Click(string path) => Engine.Click(path);

        protected static GameObject Find(string path) => Engine.Find(path);

        protected static bool Shown(string path) => Engine.Find(path) != null;

        protected static string TextOf(string path) => Engine.Find(path).GetComponentInChildren<Text>().text;

        /// <summary>The texts of the toasts and confirm prompts on screen.</summary>
        protected static string[] Prompts()
        {
            return Engine.Dump().Split('\n')
                .Where(line => line.Contains("/textPrompt  \"") || line.Contains("/textInfo  \""))
                .Select(line => line.Substring(line.IndexOf('"') + 1).TrimEnd('"').Replace("\\n", "\n"))
                .ToArray();
        }
    }
}
