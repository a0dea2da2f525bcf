/*
 * Debug panel for choosing boss skills for test battles. It lists as toggles every configured
 * skill whose id is 900 or higher and whose heroId is 0. The OK button copies the checked skill
 * ids into the static testSkillIds and the parsed input into skillSumLv. The selection is cleared
 * by the clear button, or by the 'Battle_Test_ClearBossSkillIds' message while the panel is
 * enabled. Outside Debug mode the component destroys itself in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class TestSetBossSkills : MonoBehaviour
{
    /// <summary>
    /// Set only when OK is pressed.
    /// </summary>
    public static int skillSumLv { get; private set; }
    [SerializeField] Button btnSetBossSkillOK;
    [SerializeField] Button btnClearSelect;
    [SerializeField] InputField inputFieldSumSkillLv;
    [SerializeField] Transform debugSkillParent;
    ItemAry<DebugBossSkillItem> itemAry;

    /// <summary>
    /// A static list, so it outlives this panel. It is rebuilt from the toggles on OK and emptied
    /// on clear.
    /// </summary>
    public static readonly List<int> testSkillIds = new List<int>();

    private void Awake()
    {
        if (GameSettings.Instance.Mode != RuntimeMode.Debug)
        {
            Destroy(this);
            return;
        }

        // The toggle list is built once per instance, in Awake, not on each enable.
        itemAry = new ItemAry<DebugBossSkillItem>(debugSkillParent);
        UpdateBossSkills();
    }

    private void Start()
    {
        btnClearSelect.onClick.AddListener(OnClick_btnClearSelect);
        btnSetBossSkillOK.onClick.AddListener(OnClick_btnSetBossSkillOK);
    }

    private void OnEnable()
    {
        Messenger.AddListener("Battle_Test_ClearBossSkillIds", Battle_Test_ClearBossSkillIds);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("Battle_Test_ClearBossSkillIds", Battle_Test_ClearBossSkillIds);
    }

    private void Battle_Test_ClearBossSkillIds()
    {
        ClearSelectSkills();
    }

    /// <summary>
    /// Clears both the stored ids and the toggles, so the UI and testSkillIds agree.
    /// </summary>
    private void ClearSelectSkills()
    {
        testSkillIds.Clear();
        foreach (var item in itemAry.items)
        {
            item.toggle.isOn = false;
        }
    }

    private void UpdateBossSkills()
    {
        if (GameSettings.Instance.Mode == RuntimeMode.Debug)
        {
            // Example: a skill with id 905 and heroId 0 is listed; id 905 with heroId 3, or id
            // 120, is not.
            var skills = ConfigManager.Skills.Where(item => item.Value.skillId >= 900 && item.Value.heroId == 0).Select(item => item.Value).ToList();
            itemAry.UpdateItemCount(skills.Count);
            itemAry.SetActiveAll(false);
            for (int i = 0; i < skills.Count; i++)
            {
                var uiItem = itemAry.GetItem(i);
                var configSkill = skills[i];
                uiItem.SetData(configSkill);
                uiItem.toggle.isOn = false;
                uiItem.SetActive(true);
            }
        }
    }

    private void OnClick_btnSetBossSkillOK()
    {
        // TryParse leaves 0 on failure, e.g. empty or non-numeric text sets skillSumLv to 0.
        int.TryParse(inputFieldSumSkillLv.text, out int sumSkillLv);
        skillSumLv = sumSkillLv;

        UpdateSelectedIds();
        AssetManager.Instance.Open<UIPrompt>("设置成功");
    }

    private void UpdateSelectedIds()
    {
        // Rebuilt from scratch, so ids checked at an earlier OK but unchecked now are dropped.
        testSkillIds.Clear();
        foreach (var item in itemAry.items)
        {
            if (item.toggle.isOn)
            {
                testSkillIds.Add(item.configSkill.skillId);
            }
        }
    }

    private void OnClick_btnClearSelect()
    {
        ClearSelectSkills();
    }

    public class DebugBossSkillItem : ItemBaseUI
    {
        private Text textSkill;
        public Toggle toggle { get; private set; }
        public Configs.Skill configSkill { get; private set; }
        /// <summary>
        /// One builder is shared by every item and cleared before each use.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            textSkill = transform.GetComponentInChildren<Text>();
            toggle = transform.GetComponent<Toggle>();
        }

        internal void SetData(Configs.Skill configSkill)
        {
            this.configSkill = configSkill;
            stringBuilder.Clear();
            // The label is the skill name, a line break, then the skill id.
            stringBuilder.Append(configSkill.skillName).AppendLine().Append(configSkill.skillId);
            textSkill.text = stringBuilder.ToString();
        }
    }

    public static void ClearTestData()
    {
    }
}
