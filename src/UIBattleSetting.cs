/*
 * Sound settings popup: each show sets the sliders from SoundManager's current volumes and turns
 * each toggle on when its volume is above 0.1. Moving a slider or flipping a toggle pushes the new
 * volume to SoundManager at once, with a toggle setting 1 or 0. All three close buttons save the
 * volumes and close the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleSetting : UIBase
{
    [SerializeField]
    private Button btnCloseBg;
    [SerializeField]
    private Button btnCloseRightTop;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Slider sliderSoundVolume;
    [SerializeField]
    private Slider sliderMusicVolume;
    [SerializeField]
    private UIToggle toggleMusicVolume;
    [SerializeField]
    private UIToggle toggleSoundVolume;

    public override void OnShow(params object[] args)
    {
        sliderSoundVolume.value = MonoSingleton<SoundManager>.Instance.SoundVolume;
        sliderMusicVolume.value = MonoSingleton<SoundManager>.Instance.MusicVolume;
        toggleMusicVolume.isOn = MonoSingleton<SoundManager>.Instance.MusicVolume > 0.1f;
        toggleSoundVolume.isOn = MonoSingleton<SoundManager>.Instance.SoundVolume > 0.1f;
        // Runs after isOn is set so each toggle's look matches its new state.
        toggleMusicVolume.UpdateStateStyle();
        toggleSoundVolume.UpdateStateStyle();
    }

    private void Start()
    {
        // Listeners are added in Start, which Unity calls once per component, so reopening the
        // panel does not stack handlers.
        AddUIEvent();
    }

    private void AddUIEvent()
    {
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
        btnClose.onClick.AddListener(OnClick_btnCloseBg);
        btnCloseRightTop.onClick.AddListener(OnClick_btnCloseBg);
        sliderSoundVolume.onValueChanged.AddListener(OnChange_sliderSoundVolume);
        sliderMusicVolume.onValueChanged.AddListener(OnChange_sliderMusicVolume);

        toggleMusicVolume.onValueChanged.AddListener(OnTog_toggleMusicVolume);
        toggleSoundVolume.onValueChanged.AddListener(OnTog_toggleSoundVolume);
    }

    private void OnTog_toggleSoundVolume(bool isOn)
    {
        // A toggle is all or nothing: turning it on sets full volume 1 rather than the slider's
        // earlier value, and the slider itself is not moved here.
        MonoSingleton<SoundManager>.Instance.UpdateSoundVolume(isOn? 1:0);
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
    /// Asks for confirmation; on yes it wipes and reinitialises player data and reopens UIMain so
    /// it shows the fresh data. The bool prompt is closed on either answer.
    /// </summary>
    private void OnClick_btnClearData()
    {
        Action<bool> confirmHandler = isClear =>
        {
            if (isClear)
            {
                PlayerData.ClearAllData();
                Launch.InitPlayerData();
                MonoSingleton<AssetManager>.Instance.Close<UIMain>();
                MonoSingleton<AssetManager>.Instance.Open<UIMain>();
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("清理记录成功！");
            }
            MonoSingleton<AssetManager>.Instance.Close<UIPromptBool>();
        };
        MonoSingleton<AssetManager>.Instance.Open<UIPromptBool>("<color=red>您的所有记录将被清除！\n 确认清除吗？</color>", confirmHandler);
    }

    private void OnClick_btnCloseBg()
    {
        // Volumes are saved here on close rather than on each slider change.
        MonoSingleton<SoundManager>.Instance.SaveVolume();
        MonoSingleton<AssetManager>.Instance.Close<UIBattleSetting>();
    }
}
