/*
 * Runs a battle popup that offers up to three random skills from the current map's award pool,
 * leaving out skills the hero already holds at the max level. The chosen skill config goes to the
 * battle through the "Battle_OnSelectLevelSkill" message, then the popup closes and fires the
 * one-shot onClose callback. OnShow finds the children, rolls IDs into listRandomSkillIDs and
 * fills a SkillItemUI row for each. In auto battle with auto-select on, it also starts a DOTween
 * countdown whose completion picks a random row. A rewarded ad stops that countdown and rerolls
 * the rows, and in Debug mode a second list lets any non-boss, non-hero skill be picked through
 * the same message and close path.
 */
using Configs;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIBattleSelectSkill : UIBase
{
    /// <summary>
    /// One selectable skill row; its button click is forwarded to onClickItem, which the panel
    /// points at OnClickItem.
    /// </summary>
    public class SkillItemUI : ItemBaseUI
    {
        private UIText textSkill_Info;
        private Image imgSkill_Icon;
        private Button btnSelectGet;

        public Skill skillConfig { get; private set; }

        internal Action<SkillItemUI> onClickItem;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            textSkill_Info = transform.Find("textSkill_Info").GetComponent<UIText>();
            imgSkill_Icon = transform.Find("imgSkill_Icon").GetComponent<Image>();
            btnSelectGet = transform.Find("btnSelectGet").GetComponent<Button>();
            // Clearing listeners first keeps a single handler if InitFind runs again on the same
            // row.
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

        /// <summary>
        /// When effect[1] is 1, effect[2] is shown as is; otherwise it is multiplied by 100. A
        /// skill the hero lacks shows that number and the raw status[1] duration. An owned one
        /// shows current rate against next-level rate: an effect of 10 with rates 1 and 1.5 gives
        /// "10=&gt;15".
        /// </summary>
        internal void SetData(Skill skillConfig)
        {
            this.skillConfig = skillConfig;
            Configs.Desc configDesc;
            ConfigManager.Descs.TryGetValue(skillConfig.desc, out configDesc);
            var desc = configDesc.cn;
            var skillSave = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(skillConfig.skillId);
            var effectNum1 = skillConfig.effect[1] == 1 ? skillConfig.effect[2] : skillConfig.effect[2] * 100;
            var effectText = "";
            List<string> descValues = new List<string>();
            if (skillSave == null)
            {
                effectText = effectNum1.ToString();
                descValues.Add(effectText);
                if (skillConfig != null && skillConfig.status != null && skillConfig.status.Length >= 2)
                {
                    descValues.Add(skillConfig.status[1].ToString());
                }
            }
            else
            {
                var nextLv = skillSave.skill_Lv + 1;
                ConfigManager.SkillLvs.TryGetValue(nextLv, out var skillLv);
                // SkillLvs is keyed by level number, so a saved skill at level 2 is compared with
                // the level 3 entry.
                if (skillLv != null)
                {
                    effectText = $"{effectNum1 * skillSave.configSkillLv.skillEffectRate}=>{effectNum1 * skillLv.skillEffectRate}";
                }
                descValues.Add(effectText);
                if (skillConfig != null && skillConfig.status != null && skillConfig.status.Length >= 2)
                {
                    // skillLv comes from the next-level lookup above; without an entry the time
                    // stays empty, as the effect text does.
                    var statusTime = skillConfig.status[1] * skillLv?.statusTimeRate;
                    descValues.Add(statusTime.ToString());
                }
            }
            // The desc text is a format string: {0} takes the effect text and {1} the status time
            // when status has at least two entries, so a desc using {1} needs such a skill.
            textSkill_Info.SetText(string.Format(desc, descValues.ToArray()));
            var sprite_Icon = Skill_IconHelp.GetSprite(skillConfig.skillId.ToString());
            imgSkill_Icon.sprite = sprite_Icon;
            // SetNativeSize resizes the image to the sprite's own pixel size, so icons of
            // different sizes keep their proportions.
            imgSkill_Icon.SetNativeSize();
        }
    }

    /// <summary>
    /// Debug-only row labelled with the skill name followed directly by its id; clicks arrive
    /// through the OnClick_btnItem override.
    /// </summary>
    public class DebugSkillItem : ItemBaseUI
    {
        /// <summary>
        /// Shared by every row and cleared before each use, so a label never carries text from the
        /// row set before it.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();
        public Configs.Skill configSkill { get; private set; }

        public System.Action<DebugSkillItem> onClickDebugSkillItem;

        internal void SetData(Skill configSkill)
        {
            this.configSkill = configSkill;
            stringBuilder.Clear();
            stringBuilder.Append(configSkill.skillName).Append(configSkill.skillId).AppendLine();
            this.transform.GetComponentInChildren<Text>(true).text = stringBuilder.ToString();
        }

        protected override void OnClick_btnItem()
        {
            if (onClickDebugSkillItem != null)
            {
                onClickDebugSkillItem(this);
            }
        }
    }

    public Transform debugSkillParent;
    public Transform debugSkillItem;
    private ItemAry<DebugSkillItem> debugSkillItemAry;

    private Text textTitle1;
    private Text textTitle2;
    private UIButton btnADRandomSkills;
    private Image imgADRandomSkillsCD;
    private Transform skillLayout;
    private ItemAry<SkillItemUI> skillItems;

    /// <summary>
    /// Skill IDs currently offered; index i here matches row i in skillItems, which
    /// UpdateShowSkills and AutoSelect rely on.
    /// </summary>
    private List<int> listRandomSkillIDs;
    private int randomIndex;

    /// <summary>
    /// Static callback set by whoever opens the panel; it is invoked and then cleared after a pick,
    /// so it fires once per selection.
    /// </summary>
    internal static Action onClose;
    internal static bool isShow;

    private const int randomSkillMaxCount = 3;

    [SerializeField]
    private float autoStartSelectTime = 3f;
    [SerializeField]
    private Image imgProgressBar_AutoCD;
    [SerializeField]
    private UIText textProgressValue_AutoCD;
    [SerializeField]
    private float autoSelectShowTime = 0.3f;

    /// <summary>
    /// Full countdown length, kept so the bar fill is remaining time divided by it.
    /// </summary>
    private float lastStartTimeMax;
    private float currentStartAutoTime;
    private TweenerCore<float, float, FloatOptions> tweenerCore_AutoSelectCD;

    /// <summary>
    /// Runs on every OnShow and builds a fresh ItemAry over skillLayout each time.
    /// </summary>
    private void InitFind(Transform transform)
    {
        textTitle1 = transform.Find("bg/textTitle1").GetComponent<Text>();
        textTitle2 = transform.Find("bg/textTitle2").GetComponent<Text>();
        this.skillLayout = transform.Find("bg/skillLayout");
        btnADRandomSkills = transform.Find("bg/btnADRandomSkills").GetComponent<UIButton>();
        imgADRandomSkillsCD = btnADRandomSkills.transform.Find("imgADRandomSkillsCD").GetComponent<Image>();
        imgADRandomSkillsCD.gameObject.SetActive(false);
        skillItems = new ItemAry<SkillItemUI>(skillLayout);
        btnADRandomSkills.onClick.RemoveAllListeners();
        btnADRandomSkills.onClick.AddListener(OnClick_btnADRandomSkills);
    }

    /// <summary>
    /// Kill(false) stops the countdown without running its OnComplete, so no automatic pick
    /// follows; the bar is hidden before the ad starts.
    /// </summary>
    private void OnClick_btnADRandomSkills()
    {
        if (tweenerCore_AutoSelectCD != null)
        {
            tweenerCore_AutoSelectCD.Kill(false);
            imgProgressBar_AutoCD.transform.parent.gameObject.SetActive(false);
        }
        OpenLookAd("随机技能", 1);
    }

    /// <summary>
    /// Load and play failures open a prompt with the error message. Only OnReward changes the
    /// panel: it rerolls and refreshes with isStartAutoSelect false, so after an ad the countdown
    /// is not restarted and the player picks by hand.
    /// </summary>
    private void OpenLookAd(string rewardName, int rewardCount, string extraData = "")
    {
        GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
        .OnLoadFail(x =>
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("加载广告失败：\n" + x.Message);
        })
        .OnLoadSuccess(x =>
        {
        })
        .OnPlayFail(x =>
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>("播放广告失败：\n" + x.Message);
        })
        .OnPlaySuccess(x =>
        {
        })
        .OnReward(x =>
        {
            PlayerData.CacheLookAdSucceedNum();
            RandomSkillIds();
            UpdateShowSkills(false);
        });
    }

    /// <summary>
    /// Broadcasts every config with an id from 900 to 998 as if each had been chosen.
    /// </summary>
    private void Test_AddSkills()
    {
        var list_skills = ConfigManager.Skills.Where(item => item.Value.skillId >= 900 && item.Value.skillId < 999).ToArray();
        for (int i = 0; i < list_skills.Length; i++)
        {
            Messenger.Broadcast("Battle_OnSelectLevelSkill", list_skills[i].Value);
        }
        UnityEngine.Debug.Log($"批量给英雄新增了技能！");
    }

    /// <summary>
    /// Order matters: InitFind creates skillItems and RandomSkillIds fills the ID list before
    /// UpdateShowSkills reads both.
    /// </summary>
    public override void OnShow(params object[] args)
    {
        this.InitFind(transform);
        RandomSkillIds();
        UpdateShowSkills();
        LoadDebugSkills();
    }

    /// <summary>
    /// Built only in Debug mode and only once per panel instance, since the list depends on configs
    /// alone and not on the roll.
    /// </summary>
    private void LoadDebugSkills()
    {
        if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Debug)
        {
            if (debugSkillItemAry != null)
                return;
            debugSkillItemAry = new ItemAry<DebugSkillItem>(debugSkillParent);
            var list = ConfigManager.Skills.Where(item => item.Value.bossId == 0 && item.Value.heroId == 0).Select(item => item.Value).ToList();
            debugSkillItemAry.UpdateItemCount(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                var skillItem = debugSkillItemAry.GetItem(i);
                var skillConfig = list[i];
                skillItem.SetData(skillConfig);
                skillItem.SetActive(true);
                skillItem.onClickDebugSkillItem = (x) =>
                {
                    UnityEngine.Debug.Log($"获取了一个测试技能==>{x.configSkill.skillId}");
                    Messenger.Broadcast("Battle_OnSelectLevelSkill", x.configSkill);
                    MonoSingleton<AssetManager>.Instance.Close<UIBattleSelectSkill>();
                    if (onClose != null)
                    {
                        onClose.Invoke();
                        onClose = null;
                    }
                };
            }
        }
    }

    /// <summary>
    /// Fills one row per rolled ID and hooks it to OnClickItem; the countdown starts only when
    /// isStartAutoSelect is true.
    /// </summary>
    private void UpdateShowSkills(bool isStartAutoSelect = true)
    {
        for (int i = 0; i < listRandomSkillIDs.Count; i++)
        {
            var skillId = listRandomSkillIDs[i];
            ConfigManager.Skills.TryGetValue(skillId, out var skillConfig);
            var skillItem = skillItems.GetItem(i);
            skillItem.SetData(skillConfig);
            skillItem.SetActive(true);
            skillItem.onClickItem = OnClickItem;
        }
        if (isStartAutoSelect)
        {
            StartAutoSelect();
        }
    }

    private void StartAutoSelect()
    {
        bool isOpen = BattleDataManager.Instance.isAutoBattle && BattleDataManager.Instance.isAutoSelectSkill;
        imgProgressBar_AutoCD.transform.parent.gameObject.SetActive(isOpen);
        if (isOpen)
        {
            // The duration is scaled by Time.timeScale and the tween runs on scaled time, so the
            // wait stays about autoStartSelectTime real seconds: with 3 and timeScale 2 it is a
            // 6-unit tween that ends in 3 seconds.
            currentStartAutoTime = lastStartTimeMax = this.autoStartSelectTime * Time.timeScale;
            float showTime = 0;
            tweenerCore_AutoSelectCD = DOTween.To(() => this.currentStartAutoTime, x => this.currentStartAutoTime = x, 0, lastStartTimeMax)
                .SetEase(Ease.Linear).OnUpdate(() =>
                {
                    imgProgressBar_AutoCD.fillAmount = this.currentStartAutoTime / lastStartTimeMax;
                    // Dividing by timeScale turns the remaining tween value back into real seconds
                    // for the label, so it counts down from 3.0 in the example above.
                    showTime = this.currentStartAutoTime / Time.timeScale;
                    textProgressValue_AutoCD.SetText(showTime.ToString("0.0"));
                })
                .OnComplete(() => { AutoSelect(); });
        }
    }

    /// <summary>
    /// Re-checks isAutoBattle, since it may be switched off during the countdown. It then picks a
    /// random row, clones it under the panel at the same position and scales the clone to 1.5.
    /// After autoSelectShowTime it destroys the clone and selects that row, but only if the panel
    /// is still active, so a panel closed in the meantime sends no second skill.
    /// </summary>
    private void AutoSelect()
    {
        if (BattleDataManager.Instance.isAutoBattle)
        {
            XTimer.In(0.6f * Time.timeScale, 1, (x) =>
            {
                var randIndex = UnityEngine.Random.Range(0, this.listRandomSkillIDs.Count);
                var randItem = skillItems.GetItem(randIndex);
                var awardIcon = randItem.gameObject;

                GameObject showResult = UnityEngine.Object.Instantiate(awardIcon);
                showResult.transform.SetParent(transform, false);
                showResult.transform.position = awardIcon.transform.position;
                showResult.transform.DOScale(Vector3.one * 1.5f, 0.3f * Time.timeScale).OnComplete(() =>
                {
                    XTimer.In(autoSelectShowTime * Time.timeScale, 1, (a) =>
                    {
                        UnityEngine.Object.Destroy(showResult);
                        if (this.gameObject.activeInHierarchy)
                        {
                            OnClickItem(randItem);
                        }
                    });
                });
            });
        }
    }

    /// <summary>
    /// Killing the countdown stops its OnComplete from starting an automatic pick after a manual
    /// one.
    /// </summary>
    private void OnClickItem(SkillItemUI skillItemUI)
    {
        if (tweenerCore_AutoSelectCD != null)
        {
            tweenerCore_AutoSelectCD.Kill(false);
        }
        Messenger.Broadcast("Battle_OnSelectLevelSkill", skillItemUI.skillConfig);
        MonoSingleton<AssetManager>.Instance.Close<UIBattleSelectSkill>();
        if (onClose != null)
        {
            onClose.Invoke();
            onClose = null;
        }
    }

    /// <summary>
    /// Copies awardRandSkills so removals leave the map config untouched, then draws without
    /// replacement until three IDs are chosen or the pool runs out. Drawn IDs whose hero skill is
    /// at skillMaxLv are discarded. Example: pool {A,B,C,D} with B maxed gives three of A, C and D,
    /// while a pool of two gives two rows. Remove drops one occurrence, so an ID listed twice can
    /// fill two slots.
    /// </summary>
    private void RandomSkillIds()
    {
        List<int> list_skillIds = new List<int>(BattleDataManager.Instance.mapConfig.awardRandSkills);
        if (listRandomSkillIDs == null)
        {
            listRandomSkillIDs = new List<int>();
        }
        listRandomSkillIDs.Clear();
        while (listRandomSkillIDs.Count < randomSkillMaxCount)
        {
            if (list_skillIds.Count <= 0)
            {
                break;
            }
            randomIndex = UnityEngine.Random.Range(0, list_skillIds.Count);
            var skillId = list_skillIds[randomIndex];
            var battleSkillData = BattleSkillDatas.InstHeroSkill.GetSkillsBySkillId(skillId);
            if (battleSkillData != null && battleSkillData.skill_Lv >= BattleDataManager.Instance.skillMaxLv)
            {
                list_skillIds.Remove(skillId);
                if (list_skillIds.Count <= 0)
                {
                    break;
                }
            }
            else
            {
                listRandomSkillIDs.Add(skillId);
                list_skillIds.Remove(skillId);
            }
        }
    }
}
