/*
 * Shows the skills of the current hero and of the current boss monster side by side, each in its
 * own SkillViewUI that lists skill cards and shows the selected card's description. OnShow finds
 * the child objects, wires the buttons, then fills both views from the static hero and boss skill
 * dictionaries. While enabled, the panel listens for two messages: a level-skill pick refreshes
 * the hero view, and a new attack grid refreshes the monster view. The tab buttons switch between
 * this panel and the attribute panel through the AssetManager, so only one of the two is open at a
 * time.
 */
using Configs;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIBattleSkillDesc : UIBase {

    UIButton btnClose;
    Transform heroSkillView;
    Transform monsterSkillView;
    SkillViewUI skillViewUI_Hero;
    SkillViewUI skillViewUI_Monster;
    UIButton btnOpenSkillView;
    UIButton btnOpenAttributeView;
    string heroName;
    string monsterName;

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so a hidden panel neither refreshes nor
    /// is called twice after being shown again.
    /// </summary>
    private void OnEnable() {
        Messenger.AddListener<Configs.Skill>("Battle_OnSelectLevelSkill", Battle_OnSelectLevelSkill);
        Messenger.AddListener<LevelEnemyData>("Battle_SetAttackGrid", OnSetAttackGrid);
    }

    private void OnDisable() {
        Messenger.RemoveListener<Configs.Skill>("Battle_OnSelectLevelSkill", Battle_OnSelectLevelSkill);
        Messenger.RemoveListener<LevelEnemyData>("Battle_SetAttackGrid", OnSetAttackGrid);
    }

    private void OnSetAttackGrid(LevelEnemyData enemyData) {
        // The monster's static name and boss skill data are read once, on a 0.1 s timer, instead
        // of inside the handler itself.
        XTimer.In(0.1f, 1, x => {
            monsterName = BattleActorMonster.monsterName;
            skillViewUI_Monster.SetData(BattleActorMonster.bossSkillDatas.dicSkillIdAndSkillDatas, monsterName);
        });
    }

    private void Battle_OnSelectLevelSkill(Configs.Skill skill) {
        // The stored heroName is reused, so this path depends on OnShow having set it first.
        skillViewUI_Hero.SetData(BattleSkillDatas.InstHeroSkill.dicSkillIdAndSkillDatas, heroName);
    }

    /// <summary>
    /// Runs on every OnShow; the null checks keep each SkillViewUI, and with it its card list,
    /// created only once.
    /// </summary>
    private void InitFind(Transform transform) {
        btnClose = transform.Find("btnClose").GetComponent<UIButton>();
        heroSkillView = transform.Find("heroSkillView");
        monsterSkillView = transform.Find("monsterSkillView");

        if (skillViewUI_Hero == null) {
            skillViewUI_Hero = new SkillViewUI(heroSkillView);
        }
        if (skillViewUI_Monster == null) {
            skillViewUI_Monster = new SkillViewUI(monsterSkillView);
        }

        // Clearing listeners before adding keeps one handler per button however many times the
        // panel is shown.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClick_btnClose);

        btnOpenSkillView = transform.Find("view/btnOpenSkillView").GetComponent<UIButton>();
        btnOpenAttributeView = transform.Find("view/btnOpenAttributeView").GetComponent<UIButton>();

        btnOpenSkillView.onClick.RemoveAllListeners();
        btnOpenAttributeView.onClick.RemoveAllListeners();
        btnOpenSkillView.onClick.AddListener(OnClick_btnOpenSkillView);
        btnOpenAttributeView.onClick.AddListener(OnClick_btnOpenAttributeView);
    }

    private void OnClick_btnOpenAttributeView() {
        MonoSingleton<AssetManager>.Instance.Open<UIBattleAttributeDesc>();
        MonoSingleton<AssetManager>.Instance.Close<UIBattleSkillDesc>();
    }

    private void OnClick_btnOpenSkillView() {
        MonoSingleton<AssetManager>.Instance.Close<UIBattleAttributeDesc>();
        MonoSingleton<AssetManager>.Instance.Open<UIBattleSkillDesc>();
    }

    private void OnClick_btnClose() {
        MonoSingleton<AssetManager>.Instance.Close<UIBattleSkillDesc>();
    }

    public override void OnShow(params object[] args) {
        InitFind(this.transform);

        var heroConfig = BattleDataManager.Instance.currentHeroConfig;
        heroName = heroConfig.heroName;
        skillViewUI_Hero.SetData(BattleSkillDatas.InstHeroSkill.dicSkillIdAndSkillDatas, heroName);

        monsterName = BattleActorMonster.monsterName;
        skillViewUI_Monster.SetData(BattleActorMonster.bossSkillDatas.dicSkillIdAndSkillDatas, monsterName);
    }

    /// <summary>
    /// Wraps one skill view: a role name, a row of toggle cards with one per skill, and a name and
    /// description area for the toggled card.
    /// </summary>
    public class SkillViewUI {

        UIText textRoleName;
        UIText textSkillName;

        Transform skillCardParent;
        ContentSizeFitter skillCardParentContentSizeFitter;

        UIText textSkillDesc;

        Transform transform;

        Dictionary<int, BattleSkillData> dicSkillIdAndSkillDatas;

        ItemAry<SkillMiniCardItem> itemAry;

        readonly StringBuilder stringBuilder = new StringBuilder();

        public SkillViewUI(Transform transform) {
            this.transform = transform;
            InitFind(this.transform);
        }

        /// <summary>
        /// Fills the view from a skill-id dictionary, using one card per entry in the dictionary's
        /// enumeration order, and selects the first card. An empty role name shows a placeholder
        /// and blanks the texts; an empty dictionary shows a no-skills message and no cards.
        /// </summary>
        internal void SetData(Dictionary<int, BattleSkillData> dicSkillIdAndSkillDatas, string roleName) {


            if (string.IsNullOrEmpty(roleName)) {
                roleName = "【暂无对战怪物】";
                textSkillName.SetText("");
                textSkillDesc.SetText("");
            }
            if (dicSkillIdAndSkillDatas.Count < 1) {
              textSkillName.SetText("");
            textSkillDesc.SetText("没有技能");

            }
            textRoleName.SetText(roleName);
            

            this.dicSkillIdAndSkillDatas = dicSkillIdAndSkillDatas;



            // Sizes the card list to the skill count, then hides every card so that only the ones
            // filled below are shown.
            itemAry.UpdateItemCount(dicSkillIdAndSkillDatas.Count);

            int n = 0;
            itemAry.SetActiveAll(false);
            foreach (var item in dicSkillIdAndSkillDatas) {
                SkillMiniCardItem cardItem = itemAry.GetItem(n);
                var skillData = item.Value;

                cardItem.SetData(skillData);
                cardItem.onClick_ToggleItem = OnClick_ToggleItem;
                // Only the first card starts on; the rest are set off so a selection from an
                // earlier SetData call doesn't linger.
                cardItem.toggle.isOn = n == 0;

                cardItem.SetActive(true);
                n++;

            }

            if (dicSkillIdAndSkillDatas.Count > 0) {

                var item = itemAry.GetItem(0);
                item.toggle.isOn = true;
                // Called directly because setting isOn to a value it already holds raises no
                // change event, which would leave the description stale.
                OnClick_ToggleItem(item, true);
            }


            // The card parent is switched off and back on 0.01 s later so that its layout is
            // rebuilt for the new card count.
            skillCardParent.gameObject.SetActive(false);
            XTimer.In(0.01f, 1, x => {
                skillCardParent.gameObject.SetActive(true);
            });

        }


        /// <summary>
        /// Fills the description for a card that is turned on; turning a card off changes nothing.
        /// The description template comes from the Desc config; {0} is filled from the effect value
        /// and {1} from the status value, each scaled by the level's rates when the level is above
        /// 0.
        /// </summary>
        private void OnClick_ToggleItem(SkillMiniCardItem item, bool isOn) {

            if (isOn) {

                textSkillName.SetText(item.skillData.configSkill.skillName);

                Configs.Skill skill;
                ConfigManager.Skills.TryGetValue(item.skillData.skill_ID, out skill);

                if (skill != null) {
                    int skill_Lv = item.skillData.skill_Lv;

                    Configs.Desc desc;
                    ConfigManager.Descs.TryGetValue(skill.desc, out desc);

                    string text = desc != null ? desc.cn : "";
                    var listParams = new List<object>();

                    if (text.Contains("{0}")) {
                       
                        if (skill_Lv > 0) {
                            // effect[1] == 0 marks a percentage: for effect[2] = 0.15 and
                            // skillEffectRate 1.2 this gives 0.18, then 18 after the ×100.
                            float resultValue = skill.effect[2] * ConfigManager.SkillLvs[skill_Lv].skillEffectRate;
                            if (skill.effect[1] == 0) {
                                resultValue *= 100;
                            }
                            resultValue= (float)Math.Round(resultValue, 2);
                          // The {0} value is added before {1}, so list order matches the
                          // placeholder numbers.
                          listParams.Add(resultValue);
                        } else {
                            // At level 0 no level rate applies, so 0.15 with effect[1] == 0 shows
                            // as 15.
                            float resultValue = skill.effect[1] == 0 ? skill.effect[2] * 100 : skill.effect[2];
                            listParams.Add(resultValue);
                        }

                    } else {
                        // A text that uses only {1} still needs slot 0 filled.
                        listParams.Add("");
                    }


                    if (text.Contains("{1}")) {
                        
                        if (skill_Lv > 0) {
                            // For example, status[1] = 3 and statusTimeRate 1.5 give 4.5, rounded
                            // to two decimals.
                            float resultValue = skill.status[1] *  ConfigManager.SkillLvs[skill_Lv].statusTimeRate;
                            resultValue = (float)Math.Round(resultValue, 2);
                            
                            listParams.Add(resultValue);
                        } else {
                            listParams.Add(skill.status[1]);
                        }

                    }
                    text=string.Format(text, listParams.ToArray());

                    // Skills at level 0 or below keep their base numbers and get a red locked tag
                    // in front.
                    if (skill_Lv <= 0) {
                        text = $"<color=red>【未解锁】</color>{text}";
                    }

                    textSkillDesc.SetText(text);

                }
            }
        }

        private void InitFind(Transform transform) {
            textRoleName = transform.Find("roleNameBg/textRoleName").GetComponent<UIText>();
            textSkillName = transform.Find("textSkillName").GetComponent<UIText>();
            skillCardParent = transform.Find("skillCardParent");
            skillCardParentContentSizeFitter = transform.Find("skillCardParent").GetComponent<ContentSizeFitter>();

            textSkillDesc = transform.Find("textSkillDesc").GetComponent<UIText>();

            // The card list is built from the children of skillCardParent.
            itemAry = new ItemAry<SkillMiniCardItem>(skillCardParent);
        }
    }
    /// <summary>
    /// One toggle card showing a skill icon and level; it passes toggle changes on to the owning
    /// view.
    /// </summary>
    public class SkillMiniCardItem : ItemBaseUI {

        Image imgSkill_Icon;
        UIText textSkillLv;

        public Toggle toggle { get; private set; }

        public Action<SkillMiniCardItem, bool> onClick_ToggleItem;

        public BattleSkillData skillData { get; private set; }

        public override void InitFind(Transform transform) {
            base.InitFind(transform);
            toggle = transform.GetComponent<Toggle>();
            imgSkill_Icon = transform.Find("imgSkill_Icon").GetComponent<Image>();
            textSkillLv = transform.Find("textSkillLv").GetComponent<UIText>();

            toggle.onValueChanged.RemoveAllListeners();
            // Listeners are cleared first so that a repeated InitFind leaves one handler on the
            // toggle.
            toggle.onValueChanged.AddListener(OnClick_ToggleItem);


        }

        private void OnClick_ToggleItem(bool isOn) {
            // Passes both on and off states to the owner; the sound plays only on the turn-on.
            this.onClick_ToggleItem?.Invoke(this, isOn);



            if (isOn) {
                MonoSingleton<SoundManager>.Instance.PlaySound("btn_");
            }



        }

        internal void SetData(BattleSkillData skillData) {
            this.skillData = skillData;



            textSkillLv.SetText("Lv" + skillData.skill_Lv.ToString());

            // The icon is looked up by the config skill id as a string.
            var sprite_Icon= Skill_IconHelp.GetSprite(skillData.configSkill.skillId.ToString());
            imgSkill_Icon.sprite = sprite_Icon;
        }
    }
} /* UIBattleSkillDesc : UIBase */
