/*
 * Shows the attribute list and name of the hero stored in PlayerData.currentSelectedHeroID. OnShow
 * re-binds the view's children and buttons, then RefreshView reads the hero's lastData and resizes
 * the nested ItemAttribute pool to fit it. Each row is then filled with an icon and a formatted
 * "name:value" string. ItemAttribute keeps static caches shared by every row: icon sprites are
 * loaded once per attribute type, and a single StringBuilder is reused for all text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIHeroSelectAttributeDesc : UIBase
{
    private Transform heroInfoParent;

    private UIButton btnClose;
    private UIText textHeroName;
    private ItemAry<ItemAttribute> heroItemAry;
    private UIButton btnOpenSkillView;
    private UIButton btnOpenAttributeView;

    /// <summary>
    /// Runs on every OnShow, so the item pool is created only once and is then just hidden.
    /// Listeners are cleared before being added so that repeated shows do not stack duplicate
    /// handlers.
    /// </summary>
    private void InitFind(Transform transform)
    {
        heroInfoParent = transform.Find("view/heroInfoParent").GetComponent<Transform>();

        btnClose = transform.Find("btnClose").GetComponent<UIButton>();
        textHeroName = transform.Find("view/textHeroName").GetComponent<UIText>();
        if (heroItemAry == null)
        {
            heroItemAry = new ItemAry<ItemAttribute>(heroInfoParent);
        }
        heroItemAry.SetActiveAll(false);
        btnOpenSkillView = transform.Find("view/btnOpenSkillView").GetComponent<UIButton>();
        btnOpenAttributeView = transform.Find("view/btnOpenAttributeView").GetComponent<UIButton>();

        btnOpenSkillView.onClick.RemoveAllListeners();
        btnOpenAttributeView.onClick.RemoveAllListeners();

        btnOpenSkillView.onClick.AddListener(OnClick_btnOpenSkillView);
        btnOpenAttributeView.onClick.AddListener(OnClick_btnOpenAttributeView);
    }

    private void OnClick_btnOpenAttributeView()
    {

    }

    private void OnClick_btnOpenSkillView()
    {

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
        // A null result means no hero data is available for the current selection, so the other
        // branch shows a placeholder name instead.
        HeroLobbyData hero = PlayerData.GetHeroLobbyData(PlayerData.currentSelectedHeroID);
        if (hero != null)
        {
            // Refreshes lastData from the hero's current id and level before it is read, so the
            // list matches the hero's present level.
            hero.UpdateLastData(hero.heroLvData.heroId, hero.heroLvData.heroLv);
            BaseRoleData data = hero.lastData;
            RefreshView(heroItemAry, data);
            var heroData = hero.heroLvData.heroConfigData;
            textHeroName.SetText(heroData.heroName);
        }
        else
        {
            textHeroName.SetText("暂无英雄信息");
        }
    }

    /// <summary>
    /// Grows the pool to paramLength items, hides them all, then shows one row per attribute index
    /// from 1 upward. Index 0 is never displayed. With paramLength 14, for example, 14 items exist
    /// but only 13 are shown, and they carry types 1 to 13.
    /// </summary>
    private void RefreshView(ItemAry<ItemAttribute> itemAry, BaseRoleData roleData)
    {
        itemAry.UpdateItemCount(roleData.paramLength);
        itemAry.SetActiveAll(false);
        int itemIndex = 0;
        int paramType = 0;
        for (int i = 1; i < roleData.paramLength; i++)
        {
            // itemIndex starts at 0 while i starts at 1, so row n on screen holds attribute n+1.
            ItemAttribute item = itemAry.GetItem(itemIndex);
            item.SetActive(true);
            paramType = i;
            item.SetData(paramType, roleData[i]);
            itemIndex++;
        }
    }

    private void OnClick_btnClose()
    {
        MonoSingleton<AssetManager>.Instance.Close<UIHeroSelectAttributeDesc>();
    }

    private void Start()
    {
    
    }


    //------------
    public class ItemAttribute : ItemBaseUI
    {
        /// <summary>
        /// One pooled row: an icon chosen by attribute type, plus a text of the form "name:value".
        /// </summary>
        private Image imgIcon;
        private UIText textAttribute;

        /// <summary>
        /// Sprite cache keyed by attribute type and shared by all rows, so each icon is looked up
        /// only once per run.
        /// </summary>
        private static readonly Dictionary<int, Sprite> dicIconSprites = new Dictionary<int, Sprite>();
        /// <summary>
        /// Maps attribute types 0 to 13 to icon names. Any type outside this table makes GetSprite
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, string> idAndIconNames = new Dictionary<int, string>()
        {
            {0, "101" },
            {1, "101" },
            {2, "102" },
            {3, "103" },
            {4, "104" },
            {5, "105" },
            {6, "106" },
            {7, "107" },
            {8, "108" },
            {9, "109" },
            {10, "110" },
            {11, "111" },
            {12, "111" },
            {13, "113" }
        };
        /// <summary>
        /// A single builder shared by every row. SetData clears it before use, so text from the
        /// previous row never leaks into the next one.
        /// </summary>
        private static readonly StringBuilder stringBuilder = new StringBuilder();
        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            imgIcon = transform.Find("imgIcon").GetComponent<Image>();
            textAttribute = transform.Find("textAttribute").GetComponent<UIText>();
        }

        /// <summary>
        /// The value is scaled and formatted by type. Type 12 is multiplied by 0.001, so 2500
        /// becomes "2.50". Type 1 is truncated to a whole number, so 99.7 becomes "99". Every other
        /// type shows two decimals.
        /// </summary>
        internal void SetData(int paramType, double value)
        {
            imgIcon.sprite = GetSprite(paramType);
            // Resizes the Image to the new sprite's own dimensions, since icons may differ in
            // size.
            imgIcon.SetNativeSize();
            stringBuilder.Clear();
            if (paramType == 12)
            {
                value = value * 0.001f;
            }
            // Indexes ConfigManager.Attributes by the same type, so the type must also exist in
            // that config.
            stringBuilder.Append(ConfigManager.Attributes[paramType].attributeName).Append(":").Append(paramType == 1 ? ((long)value).ToString() : value.ToString("0.00"));
            textAttribute.SetText(stringBuilder.ToString());
        }

        /// <summary>
        /// On first use of a type, loads the sprite through Skill_IconHelp and caches the result.
        /// Later calls return the cached entry without loading again.
        /// </summary>
        private static Sprite GetSprite(int paramType)
        {
            if (!dicIconSprites.ContainsKey(paramType))
            {
                Sprite sprite = Skill_IconHelp.GetSprite(idAndIconNames[paramType]);
                dicIconSprites.Add(paramType, sprite);
                return sprite;
            }
            else
            {
                return dicIconSprites[paramType];
            }
        }
    }
}
