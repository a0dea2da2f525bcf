/*
 * Debug panel that shows and edits the battle attributes of the hero or monster in a BattlePlayPK
 * fight. Messages drive its visibility: 'Battle_SetAttackGrid' reveals the open button,
 * 'Battle_KillMonster' hides the view and the button, and two test messages show or hide the
 * boss-skill controls. The hero and monster toggles pick which actor's role data fills up to 14
 * ParamItem rows, one per attribute id found in the config. A row's add or reduce button changes
 * that attribute on the actor, recalculates its data and refreshes its display; the panel then
 * redraws all rows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class TestSettingRoleParamUI : MonoBehaviour
{
    private Transform paramParent;
    private Toggle togHero;
    private Toggle togMonster;
    private Transform testView;
    private Transform btnOpenSetBossSkill;
    private Transform debugSetBossSkills;
    private Button btnOpen;
    private ItemAry<ParamItem> itemAry;

    /// <summary>
    /// Must be assigned before the open button or the toggles are used, since every redraw reads
    /// its actors from here.
    /// </summary>
    public BattlePlayPK battlePlayPK;
    /// <summary>
    /// Stored by UpdateShow so that a row click can redraw the same actor without knowing which
    /// toggle is on.
    /// </summary>
    private BaseRoleData current_Data;
    private BattleActor current_battleActor;

    private void Awake()
    {
        if (GameSettings.Instance.Mode != RuntimeMode.Debug)
        {
            // Disabled first, so OnEnable and Start, which need the lookups below, don't run
            // before the destroy.
            enabled = false;
            Destroy(this);
            return;
        }

        paramParent = transform.Find("testView/params/paramParent").GetComponent<Transform>();
        togHero = transform.Find("testView/changeTargets/togHero").GetComponent<Toggle>();
        togMonster = transform.Find("testView/changeTargets/togMonster").GetComponent<Toggle>();
        testView = transform.Find("testView");
        btnOpenSetBossSkill = transform.Find("btnOpenSetBossSkiil");
        debugSetBossSkills = transform.Find("DebugSetBossSkills");
        btnOpen = transform.Find("btnOpen").GetComponent<Button>();
        itemAry = new ItemAry<ParamItem>(paramParent);
        // The boss-skill controls start hidden and are shown only by the
        // 'Battle_Test_OpenSetBossSkill' message.
        btnOpenSetBossSkill.gameObject.SetActive(false);
        debugSetBossSkills.gameObject.SetActive(false);
    }

    private void Start()
    {
        togHero.onValueChanged.AddListener(OnTog_Hero);
        togMonster.onValueChanged.AddListener(OnTog_Monster);

        btnOpen.onClick.AddListener(OnClick_btnOpen);
    }

    private void OnClick_btnOpen()
    {
        testView.gameObject.SetActive(true);
        if (GameSettings.Instance.Mode == RuntimeMode.Debug)
        {
            // The hero is drawn explicitly because setting isOn to a value the toggle already has
            // raises no change event. If togHero was off, the next line triggers OnTog_Hero and
            // redraws the same data again.
            UpdateShow(battlePlayPK.actorHero.heroBattleData.battleLastRoleData, battlePlayPK.actorHero);
            togHero.isOn = true;
        }
    }

    private void OnEnable()
    {
        // Each enable resets to the hidden state; the open button reappears only after an
        // attack-grid message.
        testView.gameObject.SetActive(false);
        btnOpen.gameObject.SetActive(false);
        Messenger.AddListener<LevelEnemyData>("Battle_SetAttackGrid", Battle_SetAttackGrid);
        Messenger.AddListener<LevelEnemyData>("Battle_KillMonster", OnBattle_KillMonster);
        Messenger.AddListener("Battle_Test_OpenSetBossSkill", Battle_Test_OpenOrClose_SetBossSkill);
        Messenger.AddListener("Battle_Test_ClearBossSkillIds", Battle_Test_ClearBossSkillIds);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<LevelEnemyData>("Battle_SetAttackGrid", Battle_SetAttackGrid);
        Messenger.RemoveListener<LevelEnemyData>("Battle_KillMonster", OnBattle_KillMonster);
        Messenger.RemoveListener("Battle_Test_OpenSetBossSkill", Battle_Test_OpenOrClose_SetBossSkill);
        Messenger.RemoveListener("Battle_Test_ClearBossSkillIds", Battle_Test_ClearBossSkillIds);
    }

    /// <summary>
    /// Clearing the boss skill ids hides both the open-boss-skill button and the boss skill panel.
    /// </summary>
    private void Battle_Test_ClearBossSkillIds()
    {
        btnOpenSetBossSkill.gameObject.SetActive(false);
        debugSetBossSkills.gameObject.SetActive(false);
    }

    private void Battle_Test_OpenOrClose_SetBossSkill()
    {
        btnOpenSetBossSkill.gameObject.SetActive(true);
    }

    private void Battle_SetAttackGrid(LevelEnemyData enemyData)
    {
        btnOpen.gameObject.SetActive(true);
    }

    private void OnBattle_KillMonster(LevelEnemyData enemyData)
    {
        testView.gameObject.SetActive(false);
        btnOpen.gameObject.SetActive(false);
    }

    private void OnTog_Monster(bool isOn)
    {
        // Toggles raise the event when turned off too; only the turn-on case redraws.
        if (isOn)
        {
            UpdateShow(battlePlayPK.actorMonster.enemyData.lastEnemyData, battlePlayPK.actorMonster);
        }
    }

    private void OnTog_Hero(bool isOn)
    {
        if (isOn)
        {
            UpdateShow(battlePlayPK.actorHero.heroBattleData.battleLastRoleData, battlePlayPK.actorHero);
        }
    }

    private void UpdateShow(BaseRoleData baseRoleData, BattleActor battleActor)
    {
        current_Data = baseRoleData;
        current_battleActor = battleActor;
        // Fourteen rows are reserved and all hidden first. An attribute id from 0 to 13 with no
        // config entry leaves its row hidden: if id 5 is missing, row 5 stays hidden while rows 4
        // and 6 show.
        itemAry.UpdateItemCount(14);
        itemAry.SetActiveAll(false);
        for (int i = 0; i < 14; i++)
        {
            ConfigManager.Attributes.TryGetValue(i, out Configs.Attribute configA);
            if (configA != null)
            {
                var item = itemAry.GetItem(i);
                // The role data is indexed by attribute id, so row i always shows attribute i.
                var data = baseRoleData[i];
                item.SetData(configA, data, battleActor);
                // Assigned rather than added, so each redraw leaves every row with exactly one
                // callback.
                item.onClickChange = OnClick_Item;
                item.SetActive(true);
            }
        }
    }

    private void OnClick_Item(bool isAdd)
    {
        // Add and reduce both lead to the same full redraw from the stored role data and actor.
        UpdateShow(current_Data, current_battleActor);
    }

    public class ParamItem : ItemBaseUI
    {
        private Text textType;
        private Text textValue;
        private InputField inputField;
        private Button btnAdd;
        private Button btnReduce;
        private BattleActor battleActor;
        private Configs.Attribute configA;
        public Action<bool> onClickChange;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            // Each row expects children named textType, textValue, InputField, btnAdd and
            // btnReduce.
            textType = transform.Find("textType").GetComponent<Text>();
            textValue = transform.Find("textValue").GetComponent<Text>();
            inputField = transform.Find("InputField").GetComponent<InputField>();
            btnAdd = transform.Find("btnAdd").GetComponent<Button>();
            btnReduce = transform.Find("btnReduce").GetComponent<Button>();
            UIEventAdd();
        }

        private void UIEventAdd()
        {
            btnAdd.onClick.AddListener(OnClick_btnAdd);
            btnReduce.onClick.AddListener(OnClick_btnReduce);
        }

        private void OnClick_btnAdd()
        {
            // The input's sign is ignored: Abs makes add always increase the value and reduce
            // always decrease it, so '-5' on add adds 5. Text that fails to parse gives 0, which
            // makes no change.
            double.TryParse(inputField.text, out double v);
            ChangeParam(Math.Abs(v));
            onClickChange?.Invoke(true);
        }

        private void OnClick_btnReduce()
        {
            double.TryParse(inputField.text, out double v);
            ChangeParam(-Math.Abs(v));
            onClickChange?.Invoke(false);
        }

        /// <summary>
        /// Only heroes and monsters are handled; for any other actor type nothing changes. HP goes
        /// through the actor's AddHp, Revive goes through AddRevive as a float, and every other
        /// attribute id goes to SetTestParam.
        /// </summary>
        private void ChangeParam(double value)
        {
            var hero = battleActor as BattleActorHero;
            var monster = battleActor as BattleActorMonster;
            if (hero != null)
            {
                switch (configA.attributeId)
                {
                    case (int)AttributeType.HP:
                        hero.AddHp(value);
                        break;

                    case (int)AttributeType.Revive:
                        hero.heroBattleData.AddRevive((float)value);
                        break;

                    default:
                        hero.heroBattleData.SetTestParam(configA.attributeId, value);
                        break;
                }
                // After any hero change, the battle data is recalculated and then the hero's
                // display is refreshed, in that order.
                hero.heroBattleData.UpdateBattleRoleData(true);
                hero.UpdateShowAll();
            }
            else if (monster != null)
            {
                switch (configA.attributeId)
                {
                    case (int)AttributeType.HP:
                        monster.AddHp(value);
                        break;

                    case (int)AttributeType.Revive:
                        monster.enemyData.AddRevive((float)value);
                        break;

                    default:
                        monster.enemyData.SetTestParam(configA.attributeId, value);
                        break;
                }
                // The monster branch recalculates through UpdateDatas before refreshing its
                // display, mirroring the hero branch.
                monster.enemyData.UpdateDatas();
                monster.UpdateShowAll();
            }
        }

        internal void SetData(Configs.Attribute configA, double data, BattleActor battleActor)
        {
            this.configA = configA;
            textType.text = configA.attributeName;
            // Shown with two decimals, e.g. 7 becomes '7.00' and 12.3 becomes '12.30'.
            textValue.text = data.ToString("0.00");
            // Stored so that the add and reduce buttons act on the actor whose values are shown.
            this.battleActor = battleActor;
        }
    }
}
