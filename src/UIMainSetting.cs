/*
 * Settings panel. It mirrors SoundManager's music and sound volumes into sliders and on/off
 * toggles, shows the app version and offers a confirmed wipe of player data. The inspector
 * supplies every control, Start wires the handlers once, and OnShow syncs the controls each time
 * the panel opens. Volume changes go straight to SoundManager and are saved when the panel is
 * closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainSetting : UIBase
{

    [SerializeField]
    private Button btnCloseBg;
    [SerializeField]
    private Button btnCloseRightTop;
    [SerializeField]
    private Button btnClearData;

    [SerializeField]
    private Slider sliderSoundVolume;
    [SerializeField]
    private Slider sliderMusicVolume;
    [SerializeField]
    private UIText textGameVersion;
    [SerializeField]
    private UIToggle toggleMusicVolume;
    [SerializeField]
    private UIToggle toggleSoundVolume;

    public override void OnShow(params object[] args)
    {
        // Assigning Slider.value after Start has wired the listeners fires the slider handlers
        // with SoundManager's own current volume.
        sliderSoundVolume.value = MonoSingleton<SoundManager>.Instance.SoundVolume;
        sliderMusicVolume.value = MonoSingleton<SoundManager>.Instance.MusicVolume;

        // A toggle counts as on only above 0.1, so a volume of 0.05 shows as muted.
        toggleMusicVolume.isOn = MonoSingleton<SoundManager>.Instance.MusicVolume > 0.1f;
        toggleSoundVolume.isOn = MonoSingleton<SoundManager>.Instance.SoundVolume > 0.1f;
        toggleMusicVolume.UpdateStateStyle();
        toggleSoundVolume.UpdateStateStyle();
        textGameVersion.SetText("版本" + Application.version);

    }

    private void Start()
    {
        AddUIEvent();
    }

    private void AddUIEvent()
    {
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
        btnCloseRightTop.onClick.AddListener(OnClick_btnCloseBg);
        btnClearData.onClick.AddListener(OnClick_btnClearData);

        sliderSoundVolume.onValueChanged.AddListener(OnChange_sliderSoundVolume);
        sliderMusicVolume.onValueChanged.AddListener(OnChange_sliderMusicVolume);

        toggleMusicVolume.onValueChanged.AddListener(OnTog_toggleMusicVolume);
        toggleSoundVolume.onValueChanged.AddListener(OnTog_toggleSoundVolume);
    }

    /// <summary>
    /// Turning a toggle on sets the volume to 1 and turning it off sets it to 0, replacing whatever
    /// level the slider had.
    /// </summary>
    private void OnTog_toggleSoundVolume(bool isOn)
    {
        MonoSingleton<SoundManager>.Instance.UpdateSoundVolume(isOn ? 1 : 0);
    }

    private void OnTog_toggleMusicVolume(bool isOn)
    {
        MonoSingleton<SoundManager>.Instance.UpdateMusicVolume(isOn ? 1 : 0);
    }

    private void OnChange_sliderMusicVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.UpdateMusicVolume(volume);
    }

    private void OnChange_sliderSoundVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.UpdateSoundVolume(volume);
    }

    /// <summary>
    /// Asks for confirmation first. Only a true answer clears and reinitialises the data, closes
    /// and reopens UIMain so it rebuilds from the new data, and shows a success prompt. The
    /// confirmation dialog is closed either way.
    /// </summary>
    private void OnClick_btnClearData()
    {
        System.Action<bool> callback = (bool isClear) =>
        {
            if (isClear)
            {
                PlayerData.ClearAllData();
                Launch.InitPlayerData();
                //刷新场景
                MonoSingleton<AssetManager>.Instance.Close<UIMain>();
                MonoSingleton<AssetManager>.Instance.Open<UIMain>();
                //提示文本
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("清理记录成功！");
            }
            MonoSingleton<AssetManager>.Instance.Close<UIPromptBool>();
        };
        MonoSingleton<AssetManager>.Instance.Open<UIPromptBool>("<color=red>您的所有记录将被清除！\n 确认清除吗？</color>", callback);
    }

    /// <summary>
    /// Volumes are saved before the panel closes, and both close buttons route here.
    /// </summary>
    private void OnClick_btnCloseBg()
    {
        MonoSingleton<SoundManager>.Instance.SaveVolume();
        MonoSingleton<AssetManager>.Instance.Close<UIMainSetting>();
    }
}
