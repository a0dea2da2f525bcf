/*
 * Shows a battle stats panel. On every show it looks up its widgets, rewires the switch and close
 * buttons, then fills one list of attribute rows for the current hero and one for the current
 * monster from BattleDataManager. Each row is an ItemAttribute, which takes its icon from a static
 * sprite cache and shows a formatted "name:value" label. The two switch buttons open either this
 * panel or UIBattleSkillDesc and close the other.
 */
using Configs;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;
public class UIBattleAttributeDesc : UIBase
{
    private Transform heroInfoParent;
    private Transform monsterInfoParent;
    private UIButton btnClose;
    private UIText textHeroName;
    private UIText textMonsterName;
    /// <summary>
    /// Row pools over heroInfoParent and monsterInfoParent; the null checks in InitFind create them
    /// once and keep them across repeated shows.
    /// </summary>
    private ItemAry<ItemAttribute> heroItemAry;
    private ItemAry<ItemAttribute> monsterItemAry;

    private UIButton btnOpenSkillView;
    private UIButton btnOpenAttributeView;

    /// <summary>
    /// Runs on every OnShow with no early return, so the widget lookups repeat each time. The
    /// switch buttons' listener lists are emptied before adding, so repeated shows never stack
    /// duplicate handlers.
    /// </summary>
    private void InitFind(Transform transform)
    {
        heroInfoParent = transform.Find("view/heroInfoParent");
        monsterInfoParent = transform.Find("view/monsterInfoParent");
        btnClose = transform.Find("btnClose").GetComponent<UIButton>();
        textHeroName = transform.Find("view/textHeroName").GetComponent<UIText>();
        textMonsterName = transform.Find("view/textMonsterName").GetComponent<UIText>();
        if (heroItemAry == null) { heroItemAry = new ItemAry<ItemAttribute>(heroInfoParent); }
        if (monsterItemAry == null) { monsterItemAry = new ItemAry<ItemAttribute>(monsterInfoParent); }
        // All rows start hidden and RefreshView re-shows only the rows it fills, so a side with no
        // hero or monster data keeps an empty list.
        heroItemAry.SetActiveAll(false);
        monsterItemAry.SetActiveAll(false);


        btnOpenSkillView = transform.Find("view/btnOpenSkillView").GetComponent<UIButton>();
        btnOpenAttributeView = transform.Find("view/btnOpenAttributeView").GetComponent<UIButton>();
        btnOpenSkillView.onClick.RemoveAllListeners();
        btnOpenAttributeView.onClick.RemoveAllListeners();
        btnOpenSkillView.onClick.AddListener(OnClick_btnOpenSkillView);
        btnOpenAttributeView.onClick.AddListener(OnClick_btnOpenAttributeView);

    }

    private void OnClick_btnOpenAttributeView()
    {
        AssetManager.Instance.Open<UIBattleAttributeDesc>();
        AssetManager.Instance.Close<UIBattleSkillDesc>();
    }

    private void OnClick_btnOpenSkillView()
    {
        AssetManager.Instance.Close<UIBattleAttributeDesc>();
        AssetManager.Instance.Open<UIBattleSkillDesc>();
    }

    public override void OnShow(params object[] args)
    {
        InitFind(transform);

        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClick_btnClose);
        RefreshView();
    }

    private void RefreshView()
    {
        if (BattleDataManager.Instance.current_HeroData != null)
        {
            // Hero rows come from battleLastRoleData, while the displayed name comes from
            // currentHeroConfig rather than from the role data.
            BaseRoleData heroData = BattleDataManager.Instance.current_HeroData.battleLastRoleData;
            RefreshView(heroItemAry, heroData);
            var heroConfig = BattleDataManager.Instance.currentHeroConfig;
            textHeroName.SetText(heroConfig.heroName);

        }
        else
        {
            // With no current hero data the row list is left as InitFind hid it, and only the name
            // text changes to a placeholder.
            textHeroName.SetText("暂无英雄信息");
        }

        if (BattleDataManager.Instance.current_MonsterData != null)
        {
            BaseRoleData monsterData = BattleDataManager.Instance.current_MonsterData.lastEnemyData;
            RefreshView(monsterItemAry, monsterData);
            // The monster name is read from a static member of BattleActorMonster, not from
            // current_MonsterData.
            textMonsterName.SetText(BattleActorMonster.monsterName);
        }
        else
        {
            textMonsterName.SetText("【暂无对战怪物】");
        }

    }

    /// <summary>
    /// Fills rows for parameter indexes 2 to paramLength-1 and skips 0 and 1, so row i shows
    /// parameter i+2. Example: paramLength 15 asks the pool for 15 items and shows 13 rows, for
    /// indexes 2 to 14.
    /// </summary>
    private void RefreshView(ItemAry<ItemAttribute> itemAry , BaseRoleData roleData)
    {
        itemAry.UpdateItemCount(roleData.paramLength);
        itemAry.SetActiveAll(false);
        int i = 0;
        for (int p = 2; p < roleData.paramLength; p++)
        {
            var item = itemAry.GetItem(i);
            item.SetActive(true);
            item.SetData(p, roleData[p]);
            i += 1;
        }
    }

    private void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIBattleAttributeDesc>();
    }

    void Start()
    {

    }

    public class ItemAttribute : ItemBaseUI
    {
        private Image imgIcon;
        private UIText textAttribute;

        /// <summary>
        /// Shared by every row: a sprite is fetched once per attribute id and then reused.
        /// </summary>
        private static readonly Dictionary<int, Sprite> dicIconSprites = new Dictionary<int, Sprite>();
        /// <summary>
        /// Maps attribute ids to icon names. An id missing from this table makes GetSprite throw
        /// KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private static readonly Dictionary<int, string> idAndIconNames = new Dictionary<int, string>
        {
            { (int)E_AttributeID.胜率    , "101"},
            { (int)E_AttributeID.生命    , "101"},
            { (int)E_AttributeID.攻击力, "102"},
            { (int)E_AttributeID.物理防御, "103"},
            { (int)E_AttributeID.魔法防御, "104"},
            { (int)E_AttributeID.暴击概率, "105"},
            { (int)E_AttributeID.暴击效果, "106"},
            { (int)E_AttributeID.急速, "107"},
            { (int)E_AttributeID.精准, "108"},
            { (int)E_AttributeID.真实伤害, "109"},
            { (int)E_AttributeID.魔法增幅, "110"},
            { 11, "111"},
            { (int)E_AttributeID.生命恢复, "111"},
            { (int)E_AttributeID.免伤, "113"},
        };
        /// <summary>
        /// One builder shared by all rows. SetData clears it before building each label, so labels
        /// are built one at a time.
        /// </summary>
        private static readonly StringBuilder stringBuilder = new StringBuilder();

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            imgIcon = transform.Find("imgIcon").GetComponent<Image>();
            textAttribute = transform.Find("textAttribute").GetComponent<UIText>();

        }

        /// <summary>
        /// Sets the icon at its native size, then builds "name:value". For 生命 the config name is
        /// replaced with a fixed label and the value has one decimal; every other id uses two
        /// decimals. Example: a 生命恢复 raw value of 2500 becomes 2.5 and prints as "…:2.50".
        /// </summary>
        internal void SetData(int paramType, double v)
        {
            imgIcon.sprite = GetSprite(paramType);
            imgIcon.SetNativeSize();
            stringBuilder.Clear();
            //传入参数是实际值一千倍
            if (paramType == (int)E_AttributeID.生命恢复) { v = v * 0.001f; }
            string attributeName = ConfigManager.Attributes[paramType].attributeName;
            if (paramType == (int)E_AttributeID.生命)
            {
                attributeName = "生命";
            }
            stringBuilder.Append(attributeName).Append(":").Append(v.ToString((paramType == (int)E_AttributeID.生命 ? "0.0" : "0.00")));
            textAttribute.SetText(stringBuilder.ToString());
        }

        /// <summary>
        /// The first request for an id loads the sprite through Skill_IconHelp and caches it,
        /// including a null result, so later calls read the dictionary only.
        /// </summary>
        private static Sprite GetSprite(int paramType)
        {
            if (!dicIconSprites.ContainsKey(paramType))
            {
                Sprite sprite = Skill_IconHelp.GetSprite(idAndIconNames[paramType]);
                dicIconSprites.Add(paramType, sprite);
                return sprite;
            }

            return dicIconSprites[paramType];
        }
    }
}
