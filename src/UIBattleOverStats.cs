/*
 * Fills the end-of-run summary: layers cleared out of the run's maximum, revive count, bosses
 * killed, the hero's portrait, quality frame, name and level, one card per hero skill and the
 * hero's final attribute list. OnShow binds the UI through InitFind, puts Time.timeScale back to 1
 * and then calls Refresh, which reads everything from the BattleDataManager singleton. Selecting a
 * skill card builds a formatted description and opens it in a UIPromptConfirm, keeping that
 * prompt's last child so the award button can hide it before this panel closes and
 * UIBattleOverResult opens. UIEventAdd runs from Start and uses btnOpenOverAward, so InitFind must
 * already have run by then.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIBattleOverStats : UIBase
{
    private UIText textMapLayerInfo;
    private UIText textReviveInfo;
    private UIText textKillBossInfo;

    private Image imgHeroIcon;
    private UIText textHeroLv;
    private Image imgQuality;
    private UIText textHeroName;
    private Transform skillCardParent;
    private Transform heroInfoParent;
    private UIButton btnOpenOverAward;

    private ItemAry<UIBattleSkillDesc.SkillMiniCardItem> itemArySkills;
    private ItemAry<UIBattleAttributeDesc.ItemAttribute> itemAryParams;

    /// <summary>
    /// Reuses UIHeroSelect's quality-to-sprite-name map; Refresh indexes it directly, so a quality
    /// with no entry throws KeyNotFoundException.
    /// </summary>
    internal static Dictionary<int, string> dicQualityAndSpriteName
    {
        get
        {
            return UIHeroSelect.dicQualityAndSpriteName;
        }
    }
    /// <summary>
    /// Run length shown as the denominator; Refresh sets it on every show.
    /// </summary>
    private int maxMapLayer ;
    public override void OnShow(params object[] args)
    {
        InitFind(transform);
        // Restores normal game speed before the panel fills in, so anything driven by scaled time
        // here runs at rate 1.
        Time.timeScale = 1;
        Refresh();
    }
    private void Refresh()
    {
        var battleData = BattleDataManager.Instance;

        // The maximum is the third boss layer when at least three are configured, otherwise 10;
        // e.g. bossLayers {3, 6, 9} gives 9, and {3, 6} keeps 10.
        maxMapLayer = 10;
        if (battleData.mapConfig.bossLayers != null && battleData.mapConfig.bossLayers.Length >= 3)
        {
            maxMapLayer = battleData.mapConfig.bossLayers[2];
        }
        // Beating the final boss writes the maximum back into the shared battle data, so the text
        // reads e.g. 9/9 whatever succeedLayer held before.
        if (battleData.isKillLastBoss)
        {
            battleData.succeedLayer = maxMapLayer;
        }
        textMapLayerInfo.SetText(string.Format("本次冒险，已通过<color=#FCCA5F>{0}/{1}</color>层", battleData.succeedLayer, maxMapLayer));
        textReviveInfo.SetText(string.Format("本次冒险累计复活次数：<color=#FCCA5F>{0}</color>", battleData.heroReviveCount));
        textKillBossInfo.SetText(string.Format("成功击破Boss数目：<color=#FCCA5F>{0}</color>", battleData.clearBossCount));


        textHeroName.SetText(battleData.currentHeroConfig.heroName);
        textHeroLv.SetText(string.Format("Lv:{0}", battleData.current_HeroData.heroLobbyData.heroLvData.heroLv));

        string qualityImgName = dicQualityAndSpriteName[battleData.currentHeroConfig.quality];
        Sprite spriteQuality = GameSettings.Instance.SA_MapAndHero.GetSprite(qualityImgName);
        imgQuality.sprite = spriteQuality;
        imgQuality.SetNativeSize();

        Sprite spriteHero = GameSettings.Instance.SA_MapAndHero.GetSprite(battleData.currentHeroConfig.heroActorName);
        imgHeroIcon.sprite = spriteHero;
        imgHeroIcon.SetNativeSize();
        // Skill cards come from the hero skill set's dictionary, shown in its enumeration order.
        ShowSkills(BattleSkillDatas.InstHeroSkill.dicSkillIdAndSkillDatas);
        // Attributes come from battleLastRoleData, the hero's role data as the battle ended.
        ShowParams(itemAryParams, battleData.current_HeroData.battleLastRoleData);
    }
    /// <summary>
    /// Sizes the pool to paramLength and hides every item, then shows types 1 to paramLength - 1,
    /// skipping type 12 and packing the rest into consecutive slots; e.g. paramLength 14 shows
    /// types 1–11 and 13 in slots 0–11, and the last two pooled items stay hidden. Type 0 is never
    /// shown.
    /// </summary>
    private void ShowParams(ItemAry<UIBattleAttributeDesc.ItemAttribute> itemAry, BaseRoleData roleData)
    {
        itemAry.UpdateItemCount(roleData.paramLength);
        itemAry.SetActiveAll(false);
        int index = 0;
        for (int type = 1; type < roleData.paramLength; type++)
        {
            if (type == 12)
            {//id=12
                continue;
            }
            UIBattleAttributeDesc.ItemAttribute item = itemAry.GetItem(index);

            item.SetActive(true);
            item.SetData(type, roleData[type]);

            index++;
        }
    }
    /// <summary>
    /// Creates one card per skill; only the first card starts with its toggle on.
    /// </summary>
    internal void ShowSkills(Dictionary<int, BattleSkillData> dicSkillIdAndSkillDatas)
    {
        itemArySkills.UpdateItemCount(dicSkillIdAndSkillDatas.Count);
        int index = 0;
        itemArySkills.SetActiveAll(false);
        foreach (var skillDataKvp in dicSkillIdAndSkillDatas)
        {
            UIBattleSkillDesc.SkillMiniCardItem item = itemArySkills.GetItem(index);
            BattleSkillData skillData = skillDataKvp.Value;
            item.SetData(skillData);
            // The callback is detached while isOn is set and reattached afterwards, so a callback
            // raised by setting the initial state does not reach OnClick_SkillToggleItem and open
            // a prompt.
            item.onClick_ToggleItem = null;
            item.toggle.isOn = index == 0;
            item.onClick_ToggleItem = OnClick_SkillToggleItem;
            item.SetActive(true);
            index++;
        }
    }

    /// <summary>
    /// Last child of the open skill prompt; OnClick_btnOpenOverAward hides it and clears this
    /// field.
    /// </summary>
    private GameObject skillLookInfoView;
    /// <summary>
    /// Runs only when a card becomes selected; a skill id missing from ConfigManager.Skills opens
    /// nothing.
    /// </summary>
    private void OnClick_SkillToggleItem(UIBattleSkillDesc.SkillMiniCardItem item, bool isSelected)
    {
        if (isSelected)
        {
            Configs.Skill configSkill = null;
            ConfigManager.Skills.TryGetValue(item.skillData.skill_ID, out configSkill);
            if (configSkill != null)
            {
                int lv = item.skillData.skill_Lv;

                Configs.Desc configDesc = null;
                ConfigManager.Descs.TryGetValue(configSkill.desc, out configDesc);
                // A missing description entry becomes an empty text, which formats to empty.
                string desc = configDesc != null ? configDesc.cn : "";

                List<object> listValues = new List<object>();
                // Slot 0 holds the effect value and slot 1 the status duration; a text without {0}
                // leaves slot 0 empty.
                if (desc.Contains("{0}"))
                {
                    // Unlocked skills scale effect[2] by the level's skillEffectRate; effect[1] of
                    // 0 marks a ratio shown as a percentage. E.g. effect[2] 0.15 and rate 1.2 give
                    // 0.18, then 18 after ×100 and rounding to 2 places.
                    if (lv > 0)
                    {
                        float value = configSkill.effect[2] * ConfigManager.SkillLvs[lv].skillEffectRate;

                        if (configSkill.effect[1] == 0f)
                        {
                            value = value * 100;
                        }
                        value = (float)Math.Round(value, 2);
                        listValues.Add(value);
                    }
                    else
                    {
                        // Level 0 or below uses the base effect with no level rate and no
                        // rounding.
                        float value = configSkill.effect[1] == 0f ? configSkill.effect[2] * 100 : configSkill.effect[2];
                        listValues.Add(value);
                    }
                }
                else
                {
                    listValues.Add("");
                }
                if (desc.Contains("{1}"))
                {
                    if (lv > 0)
                    {
                        // The status duration, status[1], is scaled by the level's statusTimeRate
                        // and rounded to 2 places.
                        float value = configSkill.status[1] * ConfigManager.SkillLvs[lv].statusTimeRate;
                        value = (float)Math.Round(value, 2);
                        listValues.Add(value);
                    }
                    else
                    {
                        listValues.Add(configSkill.status[1]);
                    }
                }
                desc = string.Format(desc, listValues.ToArray());
                // Locked skills still show their base numbers, under a red prefix.
                if (lv <= 0)
                {
                    desc = "<color=red>【未解锁】</color>" + desc;
                }
                string skillName = item.skillData.configSkill.skillName;
                // The skill name, level and formatted description are substituted into a fixed
                // rich-text template.
                string content = @"<color=#F76A9C><size=32>$SkillName</size></color><color=#03d5e6><size=28>Lv:$SkillLv</size></color>
<size=26>$skillDesc</size>".Replace("$SkillName", skillName).Replace("$SkillLv", lv.ToString()).Replace("$skillDesc", desc);
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>(content);
                // The prompt's last child is kept so it can be hidden and moved to the front of
                // the sibling order when this panel moves on.
                var uiView = MonoSingleton<AssetManager>.Instance.GetUI<UIPromptConfirm>();
                if (uiView != null)
                {
                    skillLookInfoView = uiView.transform.GetChild(uiView.transform.childCount - 1).gameObject;
                }
            }
        }
    }
    private void Start()
    {
        UIEventAdd();
    }
    /// <summary>
    /// btnOpenOverAward is the last lookup assigned, so once it is set, later shows skip every Find
    /// and reuse the bound components.
    /// </summary>
    private void InitFind(Transform transform)
    {
        if (btnOpenOverAward != null)
        {
            return;
        }
        imgHeroIcon = transform.Find("bg/heroBg/imgHeroIcon").GetComponent<Image>();
        textHeroLv = transform.Find("bg/heroBg/textHeroLv").GetComponent<UIText>();
        imgQuality = transform.Find("bg/heroBg/imgQuality").GetComponent<Image>();
        textHeroName = transform.Find("bg/heroBg/textHeroName").GetComponent<UIText>();
        textMapLayerInfo = transform.Find("bg/textMapLayerInfo").GetComponent<UIText>();
        textReviveInfo = transform.Find("bg/textReviveInfo").GetComponent<UIText>();
        textKillBossInfo = transform.Find("bg/textKillBossInfo").GetComponent<UIText>();

        skillCardParent = transform.Find("bg/skillCardParent");
        heroInfoParent = transform.Find("bg/heroInfoParent");
        btnOpenOverAward = transform.Find("bg/btnOpenOverAward").GetComponent<UIButton>();
        // The item pools are created only once, so pooled card and attribute items survive
        // repeated shows.
        if (itemArySkills == null)
        {
            itemArySkills = new ItemAry<UIBattleSkillDesc.SkillMiniCardItem>(skillCardParent);
        }
        if (itemAryParams == null)
        {
            itemAryParams = new ItemAry<UIBattleAttributeDesc.ItemAttribute>(heroInfoParent);
        }
    }
    private void UIEventAdd()
    {
        btnOpenOverAward.onClick.AddListener(OnClick_btnOpenOverAward);
    }

    /// <summary>
    /// Any open skill prompt child is hidden, moved to first sibling and released before this panel
    /// closes and the result panel opens.
    /// </summary>
    private void OnClick_btnOpenOverAward()
    {
        if (skillLookInfoView != null)
        {
            skillLookInfoView.SetActive(false);
            skillLookInfoView.transform.SetAsFirstSibling();
            skillLookInfoView = null;
        }
        MonoSingleton<AssetManager>.Instance.Close<UIBattleOverStats>();
        MonoSingleton<AssetManager>.Instance.Open<UIBattleOverResult>();
    }

}
