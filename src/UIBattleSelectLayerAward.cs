/*
 * Offers three different stat rewards drawn from a fixed table after a map layer, each with a
 * value rolled from the map's layerAddRandAttr range. The player picks one by button, or, when
 * auto battle and auto skill select are both on, a countdown tween leads to a random pick shown
 * with an enlarged copy of the card. Watching a rewarded ad stops the countdown and rerolls the
 * three offers without restarting it. A pick broadcasts "Battle_OnSelectLayerAward" with the
 * chosen data, closes the panel and calls the static onClose.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIBattleSelectLayerAward : UIBase
{
    private Text textTitle1;
    private Text textTitle2;
    private UIButton btnADRandom;
    private Image imgADRandomSkillsCD;

    private Transform skillLayout;
    /// <summary>
    /// Pooled reward cards under skillLayout; slots 0–2 hold the current offers.
    /// </summary>
    private ItemAry<AwardItemUI> skillItems;
    
    /// <summary>
    /// Positions in configLayerAwardDatas for the current offers, with no repeats.
    /// </summary>
    private List<int> listRandomIndexs;
    private int randomIndex;
    /// <summary>
    /// Must stay at or below the table's seven entries, because RandomIndexs draws without putting
    /// back.
    /// </summary>
    private const int randomSkillMaxCount = 3;

    [SerializeField]
    private float autoStartSelectTime = 3;
    [SerializeField]
    private float autoSelectShowTime = 0.3f;
    /// <summary>
    /// Static, so any caller can set it; it is invoked after the panel closes on a pick.
    /// </summary>
    internal static System.Action onClose;

    private float lastStartTimeMax = 0;
    private float currentStartAutoTime = 0;
    [SerializeField]
    private Image imgProgressBar_AutoCD;
    [SerializeField]
    private UIText textProgressValue_AutoCD;
    /// <summary>
    /// Countdown tween; killed by an ad click or by any pick.
    /// </summary>
    private Tweener tweenerCore_AutoSelectCD;

    /// <summary>
    /// Shared static table: rolled values are written into these entries, so every reference to an
    /// entry, including broadcast ones, sees its latest roll. isRate entries display as a
    /// percentage.
    /// </summary>
    private static readonly BattleLayerAwardData[] configLayerAwardDatas = new BattleLayerAwardData[]{
        new BattleLayerAwardData(){ type = 1, isRate = true, iconName = "1", info = "【HP上限】\n+{0}%"},
        new BattleLayerAwardData(){ type = 2, isRate = true, iconName = "2", info = "【攻击】\n+{0}%"},
        new BattleLayerAwardData(){ type = 3, isRate = true, iconName = "3", info = "【攻速】\n+{0}%"},
        new BattleLayerAwardData(){ type = 4, isRate = false, iconName = "104", info = "【防御】\n+{0}"},
        new BattleLayerAwardData(){ type = 5, isRate = false, iconName = "105", info = "【暴击】\n+{0}"},
        new BattleLayerAwardData(){ type = 6, isRate = false, iconName = "106", info = "【闪避】\n+{0}"},
        new BattleLayerAwardData(){ type = 13, isRate = false, iconName = "113", info = "【复活次数】\n+{0}"},
    };
    /// <summary>
    /// Runs on every show: listeners are cleared before being added so they don't stack, and the
    /// card pool is rebuilt.
    /// </summary>
    private void InitFind(Transform transform)
    {
        textTitle1 = transform.Find("bg/textTitle1").GetComponent<Text>();
        textTitle2 = transform.Find("bg/textTitle2").GetComponent<Text>();
        skillLayout = transform.Find("bg/skillLayout");
        btnADRandom = transform.Find("bg/btnADRandom").GetComponent<UIButton>();
        imgADRandomSkillsCD = btnADRandom.transform.Find("imgADRandomSkillsCD").GetComponent<Image>();
        imgADRandomSkillsCD.gameObject.SetActive(false);

        skillItems = new ItemAry<AwardItemUI>(skillLayout);
        btnADRandom.onClick.RemoveAllListeners();
        btnADRandom.onClick.AddListener(OnClick_btnADRandomAward);
    }

    private void OnClick_btnADRandomAward()
    {
        // An ad request cancels auto-select and hides the countdown bar; cards rolled after the
        // reward do not start a new countdown.
        if (tweenerCore_AutoSelectCD != null)
        {
            tweenerCore_AutoSelectCD.Kill();
            imgProgressBar_AutoCD.transform.parent.gameObject.SetActive(false);
        }
        OpenLookAd("随机层奖励", 1);
    }

    /// <summary>
    /// Only OnReward changes the offers; load or play failures just show the error message in a
    /// prompt.
    /// </summary>
    private void OpenLookAd(string rewardName, int rewardCount, string extraData = "")
    {
        GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
            .OnLoadFail((ret) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("加载广告失败：\n" + ret.Message);
            })
            .OnLoadSuccess((ret) =>
            {

            })
            .OnPlayFail((ret) =>
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("播放广告失败：\n" + ret.Message);
            })
            .OnPlaySuccess((ret) =>
            {

            })
            .OnReward((ret) =>
            {
                // Counts the watched ad, then draws and rolls three fresh offers.
                PlayerData.CacheLookAdSucceedNum();
                RandomIndexs();
                UpdateShowItems(false);
            });
    }

    public override void OnShow(params object[] args)
    {
        InitFind(transform);
        RandomIndexs();
        UpdateShowItems();
    }

    /// <summary>
    /// Each offer gets a uniform value between layerAddRandAttr[0] and [1], rounded to 2 places;
    /// the revive reward is further divided by 20. E.g. range {2, 10} and a roll of 6.4567 give
    /// 6.46, or 0.32 for revives.
    /// </summary>
    private void UpdateShowItems(bool isStartAutoSelect = true)
    {
        for (int i = 0; i < listRandomIndexs.Count; i++)
        {
            int dataIndex = listRandomIndexs[i];
            BattleLayerAwardData layerAwardData = configLayerAwardDatas[dataIndex];
            float valueRandom = UnityEngine.Random.Range(BattleDataManager.Instance.mapConfig.layerAddRandAttr[0], BattleDataManager.Instance.mapConfig.layerAddRandAttr[1]);
           
            valueRandom = (float)Math.Round(valueRandom, 2);
            
            layerAwardData.value = valueRandom;
            if (layerAwardData.type == 13)
            {//复活
                layerAwardData.value = layerAwardData.value / 20;
                layerAwardData.value = (float)Math.Round(layerAwardData.value, 2);
            }

            AwardItemUI item = skillItems.GetItem(i);
            item.SetData(layerAwardData);
            item.SetActive(true);
            // The handler is set on every update, so rerolled cards still select correctly.
            item.onClickItem = OnClickItem;
        }
        if (isStartAutoSelect)
        {
            StartAutoSelect();
        }
    }

    private void StartAutoSelect()
    {
        // Auto-select needs both auto battle and auto skill selection; otherwise the progress bar
        // stays hidden.
        var isOpenAuto = BattleDataManager.Instance.isAutoBattle && BattleDataManager.Instance.isAutoSelectSkill;
        imgProgressBar_AutoCD.transform.parent.gameObject.SetActive(isOpenAuto);
        if (isOpenAuto)
        {
            // The duration is multiplied by timeScale, and the label divides by it again; with
            // timeScale 2, the tween runs from 6 to 0 and the label counts 3.0 down to 0.0.
            currentStartAutoTime = lastStartTimeMax = autoStartSelectTime* Time.timeScale;
            float showTime = 0;
            tweenerCore_AutoSelectCD = DOTween.To(() =>
                {
                    return currentStartAutoTime;
                }, (x) =>
                {
                    currentStartAutoTime = x;
                }, 0f, lastStartTimeMax)
                .SetEase(Ease.Linear)
                .OnUpdate(() =>
                {
                    // The fill drains from 1 to 0 as the tween runs.
                    imgProgressBar_AutoCD.fillAmount = currentStartAutoTime / lastStartTimeMax;
                    showTime = currentStartAutoTime / Time.timeScale;
                    textProgressValue_AutoCD.SetText(showTime.ToString("0.0"));
                })
                .OnComplete(() =>
                {
                    //开始自动选择随机奖励
                    AutoSelect();
                });
        }
    }

    /// <summary>
    /// Checks only isAutoBattle again, waits 0.6 scaled seconds, picks a random offer and enlarges
    /// a clone over the real card to 1.5× before selecting it.
    /// </summary>
    private void AutoSelect()
    {
        if (BattleDataManager.Instance.isAutoBattle)
        {
            XTimer.In(0.6f* Time.timeScale, 1, x =>
            {
                int index = UnityEngine.Random.Range(0, listRandomIndexs.Count);
                AwardItemUI skillItemUI = skillItems.GetItem(index);

                // The clone is parented to the panel and placed at the card's world position, so
                // the original layout is untouched.
                GameObject showResult = Instantiate(skillItemUI.gameObject);
                showResult.transform.SetParent(transform, false);
                showResult.transform.position = skillItemUI.transform.position;
                showResult.transform.DOScale(Vector3.one * 1.5f, 0.3f* Time.timeScale).OnComplete(() =>
                {
                    XTimer.In(autoSelectShowTime* Time.timeScale, 1, a =>
                    {
                        Destroy(showResult);
                        // Skips the pick if the panel was closed during the delays, e.g. by a
                        // manual click.
                        if (gameObject.activeInHierarchy)
                        {
                            OnClickItem(skillItemUI);
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// The reward is broadcast before the panel closes, and onClose runs last.
    /// </summary>
    private void OnClickItem(AwardItemUI skillItemUI)
    {
        if (tweenerCore_AutoSelectCD != null)
        {
            tweenerCore_AutoSelectCD.Kill();
        }
        Messenger.Broadcast("Battle_OnSelectLayerAward", skillItemUI.layerAwardData);
        MonoSingleton<AssetManager>.Instance.Close<UIBattleSelectLayerAward>();
        if (onClose != null)
        {
            onClose();
        }
    }

    /// <summary>
    /// Builds the pool 0–6 and removes each drawn value, giving three distinct indexes; e.g.
    /// drawing position 2 takes index 2 and leaves [0, 1, 3, 4, 5, 6] for the next draw.
    /// </summary>
    private void RandomIndexs()
    {
        List<int> configLayerAwardIndexs = new List<int>();
        for (int i = 0; i < configLayerAwardDatas.Length; i++)
        {
            configLayerAwardIndexs.Add(i);
        }

        if (listRandomIndexs == null)
        {
            listRandomIndexs = new List<int>();
        }
        listRandomIndexs.Clear();
        while (listRandomIndexs.Count < randomSkillMaxCount)
        {
            randomIndex = UnityEngine.Random.Range(0, configLayerAwardIndexs.Count);
            int value = configLayerAwardIndexs[randomIndex];
            listRandomIndexs.Add(value);
            configLayerAwardIndexs.Remove(value);
        }
    }

    /// <summary>
    /// Card view for one reward; its select button forwards the card to onClickItem.
    /// </summary>
    public class AwardItemUI : ItemBaseUI
    {
        internal System.Action<AwardItemUI> onClickItem;
        public BattleLayerAwardData layerAwardData { get; private set; }

        private UIText textSkill_Info;
        private Image imgSkill_Icon;
        private Button btnSelectGet;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            textSkill_Info = transform.Find("textSkill_Info").GetComponent<UIText>();
            imgSkill_Icon = transform.Find("imgSkill_Icon").GetComponent<Image>();
            btnSelectGet = transform.Find("btnSelectGet").GetComponent<Button>();
            btnSelectGet.onClick.RemoveAllListeners();
            btnSelectGet.onClick.AddListener(OnClick_btnSelectGet);
        }
        private void OnClick_btnSelectGet()
        {
            if (onClickItem != null)
            {
                onClickItem(this);
            }
        }
        internal void SetData(BattleLayerAwardData layerAwardData)
        {
            this.layerAwardData = layerAwardData;
          
            // The value fills the {0} slot of the info text; e.g. the attack entry with 6.46
            // displays +6.46%.
            string desc = string.Format(layerAwardData.info, layerAwardData.value);

            textSkill_Info.SetText(desc);
            // The icon sprite is found from the entry's iconName.
            Sprite spriteIcon = Skill_IconHelp.GetSprite(layerAwardData.iconName);
            imgSkill_Icon.sprite = spriteIcon;
            imgSkill_Icon.SetNativeSize();
        }
    }
}
