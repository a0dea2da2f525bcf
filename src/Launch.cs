/*
 * Runs the game's startup: loads all configs, requests a splash ad, sets the volume, fills test
 * collections in PlayerData, loads or creates the save, and opens the first screen.
 * isJumpPlayerIdV chooses the route. When it is set, the two player-identity objects are hidden
 * and the main UI opens at once. Otherwise the background screen opens, and OnClick_btnEnterGame
 * later checks the identity login before switching to the main UI.
 */
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.PlayerIdentity;
using UnityEngine.PlayerIdentity.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Launch : MonoBehaviour
{
    [SerializeField] private bool isJumpPlayerIdV;
    [SerializeField]
    private GameObject playerIdObj_1;
    [SerializeField]
    private GameObject playerIdObj_2;

    // Start is called before the first frame update
    void Start()
    {
        ConfigManager.InitLoadAllConfig();

        //加载开屏广告
        GroMoreManager.Instance.SplashLoadAndPlay()
            .OnLoadFail(ret => { })
            .OnLoadSuccess(ret => { })
            .OnPlayFail(ret => { })
            .OnPlaySuccess(ret => { })
            .OnClose(ret => { });


        MonoSingleton<SoundManager>.Instance.InitVolume();

        // Sample entries with repeated ids are added on each Start. The dictionary Adds throw on
        // keys already present, so this expects Start to run once per session.
        PlayerData.TestList.Add(new CollectionItem() { Id = 1001,Name = "Test1" });
        PlayerData.TestList.Add(new CollectionItem() { Id = 1001, Name = "Test1" });
        PlayerData.TestList.Add(new CollectionItem() { Id = 1001, Name = "Test1" });
        PlayerData.TestList.Add(new CollectionItem() { Id = 1001, Name = "Test1" });

        PlayerData.TestDict.Add(1, new CollectionItem() { Id = 1001, Name = "Test1" });
        PlayerData.TestEnumDict.Add(RuntimeMode.Debug, new CollectionItem() { Id = 1001, Name = "Test1" });
        PlayerData.TestEnumDict.Add(RuntimeMode.Release, new CollectionItem() { Id = 1002, Name = "Test2" });
        PlayerData.TestStringDict.Add("Key1", new CollectionItem() { Id = 1001, Name = "Test1" });
        PlayerData.TestStringDict.Add("Key2", new CollectionItem() { Id = 1002, Name = "Test2" });
        PlayerData.TestStringDict.Add("Key3", new CollectionItem() { Id = 1003, Name = "Test3" });

        InitPlayerData();
        if (playerIdObj_1 != null)
        {
            playerIdObj_1.gameObject.SetActive(!isJumpPlayerIdV);
        }
        if (playerIdObj_2 != null)
        {
            playerIdObj_2.gameObject.SetActive(!isJumpPlayerIdV);
        }
        if (isJumpPlayerIdV)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIMain>();
        }
        else
        {
            MonoSingleton<AssetManager>.Instance.Open<UIGameMainBg>();
        }

    }

    public void OnClick_btnEnterGame()
    {
        // With no identity session, a prompt opens and confirming it quits the application.
        if (PlayerIdentityManager.Current == null)
        {
            System.Action onConfirmClick = () =>
            {
                Application.Quit();
            };
            MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("ID异常，即将退出！", onConfirmClick);
            return;
        }
        // Guest logins are refused with a prompt asking the user to link an email or phone for
        // anti-addiction verification.
        if (PlayerIdentityManager.Current != null && PlayerIdentityManager.Current.loginStatus == LoginStatus.Guest)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("为响应防沉迷号召暂不支持游客登录，请点击用户，关联邮箱或手机登录以便防沉迷验证");
            return;
        }
        // Hides the identity login widget, if the scene has one, before switching from the
        // background screen to the main UI.
        LoginStatusController loginStatusController = UnityEngine.Object.FindObjectOfType<LoginStatusController>();
        if (loginStatusController != null)
        {
            loginStatusController.gameObject.SetActive(false);
        }
        MonoSingleton<AssetManager>.Instance.Open<UIMain>();
        MonoSingleton<AssetManager>.Instance.Close<UIGameMainBg>();
        Debug.Log(PlayerIdentityManager.Current.userId);

    }


    internal static void InitPlayerData()
    {
        // A failed Load marks a new player. Fresh data is then written at once so the next launch
        // finds a save.
        PlayerData.isNewPlayer = !Saveable<PlayerData>.Load();
        if (PlayerData.isNewPlayer)
        {
            PlayerData.InitNewPlayerData();
            Saveable<PlayerData>.Save(true);
            Debug.Log("新玩家数据初始化");
        }
        Debug.Log(PlayerData.BoolValue);
        // Runtime data is set up for both new and returning players, after the saved fields are in
        // place.
        PlayerData.InitRuntimeData();
    }
}
