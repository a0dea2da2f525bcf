/*
 * Runs a hero selection screen: a scrolling row of hero cards built from the hero config table,
 * and a details panel for the chosen card that shows stats, skill texts, equipment slots and
 * unlock or upgrade costs. Clicking a card, or stepping with the left and right buttons, goes
 * through SelectCard, which scales the card, fills the details panel and, for an owned hero, makes
 * it the saved selected hero. The nested details view spends currencies, changes PlayerData, saves
 * it and re-renders itself. Messages from other screens trigger refreshes of either the whole
 * screen or only the details panel.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Text;
using JalleLix.UI;
using Configs;
using System.Linq;

public class UIHeroSelect : UIBase
{
    Transform heroCardParent;
    Button btnSelectHero;

    Transform viewHeroDetails;
    Button btnLeft;
    Button btnRight;

    ViewHeroDetails viewHeroDetailsCS;
    Button btnClose;

    ItemAry<ItemHeroCard> itemCards;
    /// <summary>
    /// The card last passed to SelectCard. It is null until the first selection, and the left and
    /// right step buttons expect it to be set.
    /// </summary>
    ItemHeroCard currentCard;
    /// <summary>
    /// Maps a hero quality value to the sprite name drawn for it, for both the card and the details
    /// panel. Indexing with a quality other than 1 to 4 throws KeyNotFoundException.
    /// </summary>
    internal static readonly Dictionary<int, string> dicQualityAndSpriteName = new Dictionary<int, string>()
    {
        { 1, "N"},
        { 2, "R"},
        { 3, "SR"},
        { 4, "SSR"},
    };

    /// <summary>
    /// Looks up child objects by fixed paths and creates the card pool and the details view. The
    /// early return on heroCardParent makes it run once per instance, so OnShow can call it on
    /// every show.
    /// </summary>
    private void InitFind(Transform transform)
    {
        if (heroCardParent != null) return;
        heroCardParent = transform.Find("bottom/Scroll View/Viewport/heroCardParent");
        btnSelectHero = transform.Find("bottom/btnSelectHero").GetComponent<Button>();

        viewHeroDetails = transform.Find("viewHeroDetails");

        btnLeft = transform.Find("btnLeft").GetComponent<Button>();
        btnRight = transform.Find("btnRight").GetComponent<Button>();

        btnClose = transform.Find("MainTop/btnClose").GetComponent<Button>();

        itemCards = new ItemAry<ItemHeroCard>(heroCardParent);

        // The details view stays hidden until SelectCard supplies data for it.
        viewHeroDetailsCS = new ViewHeroDetails(viewHeroDetails);
        //继续隐藏
        viewHeroDetailsCS.SetActive(false);

    }


    /// <summary>
    /// Runs each time the screen is shown, and again from OnUpdateTopAssetUI. Clearing
    /// UIEquipInfo.onClickEvent drops any handler left by an earlier equipment popup; ShowEquips
    /// sets it again when a slot is clicked.
    /// </summary>
    public override void OnShow(params object[] args)
    {
        InitFind(transform);

        UIEquipInfo.onClickEvent = null;
        UpdateAllHeroCard();

        // UpdateAllHeroCard has already selected the saved hero's card if one exists. Selecting
        // currentCard again re-fills the details panel from current PlayerData.
        if (currentCard != null)
        {
            SelectCard(currentCard);
        }

    }


    /// <summary>
    /// Listeners are added on enable and removed on disable in matching pairs, so a disabled screen
    /// receives no refresh messages.
    /// </summary>
    private void OnEnable()
    {
        Messenger.AddListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
        Messenger.AddListener("Lobby_OnClose_UIEquipIntensify", OnLobby_OnClose_UIEquipIntensify);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
        Messenger.RemoveListener("Lobby_OnClose_UIEquipIntensify", OnLobby_OnClose_UIEquipIntensify);

        // Player data is written out whenever the screen is disabled, so changes made while it was
        // open are saved when it closes or is hidden.
        Saveable<PlayerData>.Save(true);
    }

    private void OnLobby_OnClose_UIEquipIntensify()
    {
        // Re-renders only the details panel, using the hero and unlock state last passed to it.
        viewHeroDetailsCS.UpdateShow();
    }

    private void OnUpdateTopAssetUI()
    {
        OnShow();
    }

    void Start()
    {
        // The buttons are assigned in InitFind, so OnShow must have run before Start or these
        // AddListener calls meet null fields.
        UIEventAdd();
    }

    void UIEventAdd()
    {
        btnClose.onClick.AddListener(OnClick_btnClose);
        btnSelectHero.onClick.AddListener(OnClick_btnSelectHero);
        btnLeft.onClick.AddListener(OnClick_btnLeft);
        btnRight.onClick.AddListener(OnClick_btnRight);
    }

    /// <summary>
    /// Moves the selection one card to the right and wraps around. Sibling order of the card
    /// objects is used as an index into itemCards.items, so the two orders must match. Example with
    /// 4 cards: from index 3 the index becomes 4, which is not below childCount 4, so it wraps to
    /// 0.
    /// </summary>
    private void OnClick_btnRight()
    {
        int siblingIndex = currentCard.transform.GetSiblingIndex();
        siblingIndex++;
        if (siblingIndex >= heroCardParent.childCount) siblingIndex = 0;
        ItemHeroCard nextCard = itemCards.items[siblingIndex];
        SelectCard(nextCard);
    }

    /// <summary>
    /// Mirror of the right step. From index 0 the index becomes -1 and wraps to childCount - 1,
    /// which is 3 with four cards.
    /// </summary>
    private void OnClick_btnLeft()
    {
        int siblingIndex = currentCard.transform.GetSiblingIndex();
        siblingIndex--;
        if (siblingIndex < 0) siblingIndex = heroCardParent.childCount - 1;
        ItemHeroCard nextCard = itemCards.items[siblingIndex];
        SelectCard(nextCard);
    }


    /// <summary>
    /// Makes the current card's hero the saved hero. The inequality check stops recursion: this
    /// method calls UpdateAllHeroCard, which calls SelectCard, which calls back here, but by then
    /// the IDs match and nothing more happens.
    /// </summary>
    void OnClick_btnSelectHero()
    {
        if (currentCard != null && currentCard.heroConfigData.heroId != PlayerData.currentSelectedHeroID)
        {
            PlayerData.currentSelectedHeroID = currentCard.heroConfigData.heroId;
            Saveable<PlayerData>.Save(false);
            Messenger.Broadcast("Lobby_UpdateSelectHero");
            // The cards are rebuilt after the ID changes because each card reads
            // PlayerData.currentSelectedHeroID in its SetData to decide whether to show its
            // selected style.
            UpdateAllHeroCard();
            if (currentCard != null)
            {
                SelectCard(currentCard);
            }
        }

    }

    private void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIHeroSelect>();
    }

    /// <summary>
    /// Sizes the card pool to the number of hero configs and hides every card. It then takes one
    /// hidden card per config in dictionary order, so each hero gets exactly one card. A hero
    /// counts as unlocked when PlayerData holds lobby data for it.
    /// </summary>
    void UpdateAllHeroCard()
    {
        itemCards.UpdateItemCount(ConfigManager.Heros.Count);
        itemCards.SetActiveAll(false);
        foreach (var item in ConfigManager.Heros)
        {
            ItemHeroCard card = itemCards.GetActiveFalseItem();
            var config = item.Value;

            bool isUnlock = PlayerData.GetHeroLobbyData(config.heroId) != null;
            try
            {
                // A throwing SetData only logs a warning. The card is still wired and shown,
                // possibly with partial data.
                card.SetData(config, isUnlock);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("异常" + e.Message);
            }

            card.onClickHeroCard = OnClickHeroCard;
            card.SetActive(true);

            /// 如果是当前选择的默认上阵集火英雄
            if (PlayerData.currentSelectedHeroID == config.heroId)
            {
                // When the loop reaches the saved hero's card, that card is selected, which also
                // fills the details panel. If no config matches the saved ID, nothing is selected
                // here.
                SelectCard(card);
            }
        }
    }

    private void OnClickHeroCard(ItemHeroCard card)
    {
        SelectCard(card);
    }

    /// <summary>
    /// Central selection path: shrinks the previous card, enlarges the new one and shows its
    /// details. A locked hero has no lobby data, so a temporary HeroLobbyData at level 1 is built
    /// to let the panel preview its stats. The select button is shown only for owned heroes.
    /// </summary>
    void SelectCard(ItemHeroCard card)
    {
        if (currentCard != null)
        {
            currentCard.ResetSize();
        }
        currentCard = card;
        currentCard.ShowSelectAnm();

        var heroLobbyData = PlayerData.GetHeroLobbyData(card.heroConfigData.heroId);
        bool isUnlock = heroLobbyData != null;
        if (heroLobbyData == null)
        {
            heroLobbyData = new HeroLobbyData();
            heroLobbyData.UpdateLastData(card.heroConfigData.heroId, 1);
        }
        UpdateHeroDetails(heroLobbyData, isUnlock);

        btnSelectHero.gameObject.SetActive(isUnlock);

        // Selecting an owned card at once makes it the saved hero through the same method as the
        // select button. For the hero that is already selected, that call does nothing.
        if (isUnlock)
        {
            OnClick_btnSelectHero();
        }
    }

    /// <summary>
    /// A null heroLobbyData hides the panel instead of filling it.
    /// </summary>
    public void UpdateHeroDetails(HeroLobbyData heroLobbyData, bool isUnlock)
    {
        if (heroLobbyData != null)
        {
            viewHeroDetailsCS.SetData(heroLobbyData, isUnlock);
        }
        viewHeroDetailsCS.SetActive(heroLobbyData != null);
    }

    /// <summary>
    /// 英雄卡牌
    /// </summary>
    public class ItemHeroCard : ItemBaseUI
    {
        /// <summary>
        /// Set only by SetData. The screen reads it for the card's hero ID.
        /// </summary>
        public Hero heroConfigData { get; private set; }

        Transform lockStyle;
        Transform selectedStyle;

        Image imgQuality;
        Image imgHeroCard;

        UIText textSelectedStyle;

        /// <summary>
        /// UpdateAllHeroCard sets this to route a click back to the screen. The null-conditional
        /// call in OnClick_btnItem skips it when it is unset.
        /// </summary>
        public Action<ItemHeroCard> onClickHeroCard;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            lockStyle = transform.Find("lockStyle");
            selectedStyle = transform.Find("selectedStyle");

            imgQuality = transform.Find("imgQuality").GetComponent<Image>();
            imgHeroCard = transform.Find("imgHeroCard").GetComponent<Image>();

            textSelectedStyle = transform.Find("textSelectedStyle").GetComponent<UIText>();

        }

        protected override void OnClick_btnItem()
        {
            base.OnClick_btnItem();

            onClickHeroCard?.Invoke(this);
        }

        bool isShowSelectedStyle;
        /// <summary>
        /// Fills the card: a quality frame from dicQualityAndSpriteName, card art by heroCardName,
        /// and a lock overlay for heroes not owned. The selected style and text appear only when
        /// this hero equals PlayerData.currentSelectedHeroID at the moment of the call, so cards
        /// must be re-filled after the saved selection changes.
        /// </summary>
        internal void SetData(Hero data, bool isUnlock)
        {
            heroConfigData = data;

            string spNameQua = dicQualityAndSpriteName[data.quality];
            Sprite sprQua = ScriptableSingleton<GameSettings>.Instance.SA_MapAndHero.GetSprite(spNameQua);
            imgQuality.sprite = sprQua;
            // The quality image takes the sprite's native size, while the card art keeps its
            // layout size.
            imgQuality.SetNativeSize();

            Sprite sprite = ScriptableSingleton<GameSettings>.Instance.SA_MapAndHero.GetSprite(data.heroCardName);
            imgHeroCard.sprite = sprite;

            lockStyle.gameObject.SetActive(!isUnlock);

            isShowSelectedStyle = data.heroId == PlayerData.currentSelectedHeroID;
            selectedStyle.gameObject.SetActive(isShowSelectedStyle);

            textSelectedStyle.gameObject.SetActive(isShowSelectedStyle);
        }

       internal void ResetSize()
        {
            // Tweens back to normal scale over 0.3 seconds. It is paired with ShowSelectAnm, which
            // enlarges the card to 1.2 in the same time.
            transform.DOScale(1f, 0.3f);
        }

        internal void ShowSelectAnm()
        {
            transform.DOScale(1.2f, 0.3f);
        }
    }

    /// <summary>
    /// Plain C# wrapper around the details panel's transform, not a component. It finds its
    /// children once in the constructor. It keeps the last hero shown in heroLobbyData and isUnlock
    /// so that UpdateShow and the button handlers can re-render.
    /// </summary>
    public class ViewHeroDetails
    {
        public Transform transform;

        /// <summary>
        /// 升级 对象
        /// </summary>
        public Transform costLayout;
        /// <summary>
        /// Its listener receives a bool: OnClick_btnUpgrade(bool) treats true as one upgrade
        /// attempt and false as the end of the press.
        /// </summary>
        ButtonLongPress btnUpgrade;

        /// <summary> 解锁 </summary>
        Button btnUnlock;

        Button btnDetails;
        Image imgHeroIcon;

        Image imgQuality;


        UIText textUnlockDiamond;
        UIText textExp;
        UIText textCoin;
        UIText textHeroName;
        UIText textHp;
        UIText textDef;
        UIText textDodge;
        UIText textAtk;
        UIText textAtkSpeed;
        UIText textCrit;

        UIText textSkillDetails;
        Transform skillDescParent;
        ItemAry<SkillDescItem> itemAry_SkillDesc;



        Transform equipPoints;
        UIText textHeroLv;



        public ViewHeroDetails(Transform transform)
        {
            this.transform = transform;
            InitFind(transform);
        }

        void InitFind(Transform transform)
        {
            textExp = transform.Find("costLayout/textExp").GetComponent<UIText>();
            btnUpgrade = transform.Find("btnUpgrade").GetComponent<ButtonLongPress>();

            textHeroLv = transform.Find("textHeroLv").GetComponent<UIText>();

            costLayout = transform.Find("costLayout");
            btnUnlock = transform.Find("btnUnlock").GetComponent<Button>();

            btnDetails = transform.Find("btnDetails").GetComponent<Button>();

            imgHeroIcon = transform.Find("imgHeroIcon").GetComponent<Image>();

            imgQuality = transform.Find("imgQuality").GetComponent<Image>();

            textCoin = transform.Find("costLayout/textCoin").GetComponent<UIText>();
            textHeroName = transform.Find("textHeroName").GetComponent<UIText>();
            textHp = transform.Find("textHp").GetComponent<UIText>();
            textDef = transform.Find("textDef").GetComponent<UIText>();
            textDodge = transform.Find("textDodge").GetComponent<UIText>();

            textAtk = transform.Find("textAtk").GetComponent<UIText>();
            textAtkSpeed = transform.Find("textAtkSpeed").GetComponent<UIText>();
            textCrit = transform.Find("textCrit").GetComponent<UIText>();

            textUnlockDiamond = transform.Find("costLayout/textUnlockDiamond").GetComponent<UIText>();

            textSkillDetails = transform.Find("textSkillDetails").GetComponent<UIText>();
            skillDescParent = transform.Find("skillDescBg/Scroll View/Viewport/skillDescParent");
            // InitFind runs only from the constructor, so both item lists are created once per
            // view.
            if (itemAry_SkillDesc == null)
            {
                itemAry_SkillDesc = new ItemAry<SkillDescItem>(skillDescParent);
            }


            equipPoints = transform.Find("equipPoints");
            if (itemAry_EquipSlot == null)
            {
                itemAry_EquipSlot = new ItemAry<EquipSlot>(equipPoints);
            }

            // Called once here, so each button gets a single listener per view.
            UIEventAdd();
        }

        void UIEventAdd()
        {
            btnUnlock.onClick.AddListener(OnClick_btnUnlock);
            btnUpgrade.onClickLongPress.AddListener(OnClick_btnUpgrade);
            btnDetails.onClick.AddListener(OnClick_btnDetails);
        }

        private void OnClick_btnDetails()
        {
            AssetManager.Instance.Open<UIHeroSelectAttributeDesc>();
        }

        /// <summary>
        /// Each call with isDown true attempts one upgrade without saving. The call with false
        /// saves player data, opens the achievement UI with false to update daily tasks and
        /// refreshes its red dot. That follow-up work therefore happens once per press rather than
        /// once per upgrade step.
        /// </summary>
        private void OnClick_btnUpgrade(bool isDown)
        {
            if (isDown)
            {
                OnClick_btnUpgrade();
            }
            else
            {
                Saveable<PlayerData>.Save(true);

                //每日任务更新
                AssetManager.Instance.Open<UIAchievement>(false);
                Messenger.Broadcast("Lobby_Update_btnAchievement_RedDot");
            }
        }

        private void OnClick_btnUnlock()
        {
            // isCanUnlock is computed in SetData only for locked heroes, so this relies on SetData
            // having run for the hero now shown.
            if (!isCanUnlock)
            {
                AssetManager.Instance.Open<UIPrompt>("钻石不足！");
                return;
            }

            // The hero ID and cost are read before the dialog opens, so the callback uses the hero
            // that was shown when the button was pressed.
            int heroId = heroLobbyData.heroLvData.heroId;
            int costDiamond = heroLobbyData.heroLvData.heroConfigData.unlockCostDiamond;
            Action<bool> act = (isConfirm) =>
            {
                if (isConfirm)
                {
                    // Cost returns whether the diamonds were taken. Only then is the hero added,
                    // made the selected hero and the screen rebuilt; the empty callback is passed
                    // as is.
                    if (PlayerData.diamond.Cost(costDiamond, (b) =>
                    {

                    }))
                    {
                        PlayerData.allHero.AddHero(heroId);
                        PlayerData.currentSelectedHeroID = heroId;
                        Messenger.Broadcast("Lobby_UpdateSelectHero");
                        ///刷新界面
                        RefreshUI();

                        AssetManager.Instance.Open<UIPrompt>("解锁英雄成功~");
                        SoundManager.Instance.PlaySound("yingXiongJieSuo");

                        Saveable<PlayerData>.Save(true);
                        //每日任务更新
                        AssetManager.Instance.Open<UIAchievement>(false);
                        Messenger.Broadcast("Lobby_Update_btnAchievement_RedDot");
                    }
                }
                // The confirm dialog is closed on every answer, including when Cost fails.
                AssetManager.Instance.Close<UIPromptBool>();
            };
            AssetManager.Instance.Open<UIPromptBool>($"确定消耗钻石x{costDiamond}解锁该英雄吗？", act);
        }


        /// <summary>
        /// Re-opens the hero screen and re-parents it under UIMain's centerViewParent with
        /// worldPositionStays false and a scale of one. If either UI is not found, only the open
        /// happens.
        /// </summary>
        private void RefreshUI()
        {
            AssetManager.Instance.Open<UIHeroSelect>();
            UIHeroSelect uiHeroSel = AssetManager.Instance.GetUI<UIHeroSelect>();
            UIMain uiMain = AssetManager.Instance.GetUI<UIMain>();
            if (uiHeroSel != null && uiMain != null)
            {
                uiHeroSel.transform.SetParent(uiMain.centerViewParent, false);
                uiHeroSel.transform.localScale = Vector3.one;
            }
        }

        private void OnClick_btnUpgrade()
        {
            // Spends the scaled costs that SetData stored in configHeroLv, so SetData must have
            // run for this hero first. The single & evaluates all three checks. Example: a coin
            // cost of 150 against 100 coins makes the result false, and nothing is spent.
            isCanUpgrade = PlayerData.exp.IsCanCost(configHeroLv.upgradeCostExp)
              & PlayerData.coin.IsCanCost(configHeroLv.upgradeCostCoin)
              & PlayerData.diamond.IsCanCost(configHeroLv.upgradeCostDiamond);

            if (!isCanUpgrade)
            {
                AssetManager.Instance.Open<UIPrompt>("<color=red>升级材料不足！</color>");
                return;
            }

            PlayerData.exp.Cost(configHeroLv.upgradeCostExp);
            PlayerData.coin.Cost(configHeroLv.upgradeCostCoin);
            PlayerData.diamond.Cost(configHeroLv.upgradeCostDiamond);
            // AddHeroLv returns the hero's record with its new level. UpdateLastData rebuilds the
            // stats for that level, and SetData then re-renders the panel and looks up the costs
            // for the next level.
            var heroData = PlayerData.allHero.AddHeroLv(heroLobbyData.heroLvData.heroId);

            heroLobbyData.UpdateLastData(heroLobbyData.heroLvData.heroId, heroData.heroLv);
            SetData(heroLobbyData, isUnlock);

            AssetManager.Instance.Open<UIPrompt>("<color=yellow>升级成功！</color>");

            SoundManager.Instance.PlaySound("yingXiongShengJi");


        }

        bool isUnlock;
        HeroLobbyData heroLobbyData;

        /// <summary>
        /// 是否可以升级
        /// </summary>
        bool isCanUpgrade;
        /// <summary>
        /// First holds the row from HeroLvs for the current level. SetData then replaces it with a
        /// copy whose three costs are scaled by quality; only those cost fields are set on the
        /// copy.
        /// </summary>
        HeroLv configHeroLv;
        HeroQuality configQuality;

        bool isCanUnlock;
        /// <summary>
        /// Renders the panel for one hero in this order: derived stats, equipment slots, name and
        /// stats, level and upgrade costs, skill texts, quality and portrait, then the unlock cost
        /// for locked heroes. HeroQualitys must contain the hero's quality, and HeroLvs must
        /// contain the current level while it is below the quality's maxLv.
        /// </summary>
        internal void SetData(HeroLobbyData heroLobbyData, bool isUnlock)
        {
            this.isUnlock = isUnlock;
            this.heroLobbyData = heroLobbyData;
            // Recomputes lastData from the hero ID and current level so the stat texts below match
            // that level.
            heroLobbyData.UpdateLastData(heroLobbyData.heroLvData.heroId, heroLobbyData.heroLvData.heroLv);

            ///更新展示 装备
            ShowEquips();


            Hero config = heroLobbyData.heroLvData.heroConfigData;
            BaseRoleData baseData = heroLobbyData.lastData;

            textHeroName.SetText(config.heroName);
            textHp.SetText($"生命：{baseData.HP}");
            textDef.SetText($"防御：{baseData.def}");
            textDodge.SetText($"闪避：{baseData.dodge}");
            textAtk.SetText($"攻击：{baseData.atk}");
            textAtkSpeed.SetText($"攻速：{baseData.atkSpeed}");
            textCrit.SetText($"暴击：{baseData.crit}");
            textUnlockDiamond.gameObject.SetActive(false);

            btnUpgrade.gameObject.SetActive(false);

            ConfigManager.HeroLvs.TryGetValue(heroLobbyData.heroLvData.heroLv, out configHeroLv);
            ConfigManager.HeroQualitys.TryGetValue(config.quality, out configQuality);

            /// 英雄等级小于最大等级
            isCanUpgrade = heroLobbyData.heroLvData.heroLv < configQuality.maxLv;

            equipPoints.gameObject.SetActive(this.isUnlock);

            if (isCanUpgrade)
            {
                textHeroLv.SetText($"Lv:{heroLobbyData.heroLvData.heroLv}");
                // Each cost is multiplied by the quality's upgradeCostRate and truncated by the
                // int cast. A coin cost of 105 with a rate of 1.5 gives 157.5, which is shown and
                // charged as 157.
                configHeroLv = new HeroLv()
                {
                    upgradeCostCoin = (int)(configHeroLv.upgradeCostCoin * configQuality.upgradeCostRate),
                    upgradeCostExp = (int)(configHeroLv.upgradeCostExp * configQuality.upgradeCostRate),
                    upgradeCostDiamond = (int)(configHeroLv.upgradeCostDiamond * configQuality.upgradeCostRate)
                };
                textExp.SetText(configHeroLv.upgradeCostExp.ToString());
                textCoin.SetText(configHeroLv.upgradeCostCoin.ToString());
                // textUnlockDiamond doubles as the diamond upgrade cost here and as the unlock
                // cost for locked heroes further down.
                textUnlockDiamond.SetText(configHeroLv.upgradeCostDiamond.ToString());

                bool isCanUpgradeExp = PlayerData.exp.IsCanCost(configHeroLv.upgradeCostExp);
                bool isCanUpgradeCoin = PlayerData.coin.IsCanCost(configHeroLv.upgradeCostCoin);
                bool isCanUpgradeDiamond = PlayerData.diamond.IsCanCost(configHeroLv.upgradeCostDiamond);

                isCanUpgrade = isCanUpgradeExp & isCanUpgradeCoin & isCanUpgradeDiamond;


                // Each cost turns red on its own shortfall, independent of the combined flag.
                textExp.color = isCanUpgradeExp ? Color.white : Color.red;
                textCoin.color = isCanUpgradeCoin ? Color.white : Color.red;
                textUnlockDiamond.color = isCanUpgradeDiamond ? Color.white : Color.red;
                textUnlockDiamond.gameObject.SetActive(true);
                // A locked hero has no saved record to level, so only an owned one can upgrade.
                btnUpgrade.gameObject.SetActive(isUnlock);
                textExp.gameObject.SetActive(true);
                textCoin.gameObject.SetActive(true);
            }
            else
            {
                string msg = $"Lv:{heroLobbyData.heroLvData.heroLv}\n<color=yellow>【已满级】</color>";
                textHeroLv.SetText(msg);
                textCoin.gameObject.SetActive(false);
                textExp.gameObject.SetActive(false);
                textUnlockDiamond.gameObject.SetActive(false);
            }


            // Taken as the highest skillLv over every HeroSkillLvs entry. A skill at or above it
            // counts as fully leveled.
            skillMaxLv = ConfigManager.HeroSkillLvs.Max(item => item.Value.skillLv);
            stringBuilder.Clear();
            int index = 0;
            string skillDesc = "";
            /// 先禁用
            itemAry_SkillDesc.UpdateItemCount(config.inbornSkills.Length);
            itemAry_SkillDesc.SetActiveAll(false);
            /// 技能实际改变UI索引
            int index_SkillChange = 0;
            foreach (var item in config.inbornSkills)
            {
                // index is 1-based, because it is incremented before use, and is passed to the
                // PlayerData skill lookups. index_SkillChange is the 0-based item slot; it
                // advances even when a skill ID is missing, which leaves that item hidden.
                index++;
                Skill skill = null;
                ConfigManager.Skills.TryGetValue(item, out skill);
                if (skill != null)
                {
                    int currentSkillLv = PlayerData.GetSkillLv(heroLobbyData.heroLvData, index);
                    int nextSkLv = currentSkillLv + 1;
                    /// 技能下一级 需要英雄到达的级别
                    int heroLv = PlayerData.GetSkillLvNeedHeroLv(heroLobbyData.heroLvData, index, currentSkillLv + 1);
                    ConfigManager.Descs.TryGetValue(skill.desc, out Desc config_desc);
                    skillDesc = config_desc != null ? config_desc.cn : "";
                    List<object> list = new List<object>();
                    // Description texts use {0} for an effect value and {1} for a status value.
                    // effect[1] equal to 0 marks a fraction shown as a percent. With effect[2]
                    // 0.15 at level 0 the value is 15; at a level whose skillEffectRate is 1.2 it
                    // is 0.15 × 1.2 = 0.18, times 100 = 18, rounded to two decimals.
                    if (skillDesc.Contains("{0}"))
                    {
                        if (currentSkillLv > 0)
                        {
                            float val = skill.effect[2] * ConfigManager.SkillLvs[currentSkillLv].skillEffectRate;

                            if (skill.effect[1] == 0)
                            {
                                val *= 100;
                            }
                            val = (float)Math.Round(val, 2);

                            list.Add(val);
                        }
                        else
                        {
                            /// effect[1] 是一个标记，为0时，百分比显示时需要转换为%
                            float val = skill.effect[1] == 0 ? skill.effect[2] * 100 : skill.effect[2];
                            list.Add(val);
                        }
                    }
                    else
                    {
                        // A text that uses only {1} still needs slot 0 filled.
                        list.Add("");
                    }
                    if (skillDesc.Contains("{1}"))
                    {
                        if (currentSkillLv > 0)
                        {
                            // The status value is scaled by the level's statusTimeRate: status[1]
                            // of 3 with a rate of 1.5 gives 4.5. At level 0 the raw value is used.
                            float val = skill.status[1] * ConfigManager.SkillLvs[currentSkillLv].statusTimeRate;
                            val = (float)Math.Round(val, 2);

                            list.Add(val);
                        }
                        else
                        {
                            list.Add(skill.status[1]);
                        }
                    }
                    // list holds one or two entries in slot order, matching the placeholders the
                    // text contains.
                    skillDesc = string.Format(skillDesc, list.ToArray());


                    // Placeholder words in the rich-text template are swapped in. A skill not yet
                    // learned shows 未解锁 as its level, and at skillMaxLv the next-level part reads
                    // 已满级 instead of the required hero level.
                    string msg = skillDetails_template.Replace("Skill_Name", skill.skillName)
                        .Replace("Skill_Lv", currentSkillLv > 0 ? $"LV{currentSkillLv}" : "未解锁")
                        .Replace("Skill_NextLv", currentSkillLv >= skillMaxLv ? "已满级" : $"LV{nextSkLv} 需要英雄等级 {heroLv}")
                        .Replace("SkillDetails", skillDesc);

                    if (currentSkillLv >= skillMaxLv)
                    {
                        // At max level the next-level note turns yellow by swapping that hex code
                        // in the template.
                        msg = msg.Replace("#628fda", "yellow");
                    }

                    SkillDescItem skItem = itemAry_SkillDesc.GetItem(index_SkillChange);
                    if (skItem != null)
                    {
                        skItem.uiText.SetText(msg);
                        Sprite sprite = Skill_IconHelp.GetSprite($"{skill.skillId}");
                        skItem.imgIcon.sprite = sprite;
                        skItem.imgIcon.SetNativeSize();
                        skItem.gameObject.SetActive(true);
                    }
                    // Every skill message also goes into one combined text for textSkillDetails.
                    // stringBuilder was cleared above, so texts from the previously shown hero do
                    // not remain.
                    stringBuilder.Append(msg);

                }
                index_SkillChange++;
            }
            textSkillDetails.SetText(stringBuilder.ToString());


            string spName = dicQualityAndSpriteName[config.quality];
            Sprite sp_Quality = ScriptableSingleton<GameSettings>.Instance.SA_MapAndHero.GetSprite(spName);

            imgQuality.sprite = sp_Quality;
            imgQuality.SetNativeSize();
            imgQuality.gameObject.SetActive(true);


            Sprite sp_HeroIcon = ScriptableSingleton<GameSettings>.Instance.SA_MapAndHero.GetSprite(config.heroActorName);
            imgHeroIcon.sprite = sp_HeroIcon;
            imgHeroIcon.SetNativeSize();

            /// 未解锁时显示 解锁耗费
            if (!isUnlock)
            {
                // Runs after the upgrade block, so for a locked hero it overrides the diamond
                // text, its color and the cost visibility. It also sets isCanUnlock, which
                // OnClick_btnUnlock reads.
                textUnlockDiamond.SetText(config.unlockCostDiamond.ToString());
                isCanUnlock = PlayerData.diamond.IsCanCost(config.unlockCostDiamond);
                textUnlockDiamond.color = isCanUnlock ? Color.white : Color.red;
                textCoin.gameObject.SetActive(false);
                textExp.gameObject.SetActive(false);
                textUnlockDiamond.gameObject.SetActive(true);
            }


            // The unlock and details buttons are mutually exclusive by ownership.
            btnUnlock.gameObject.SetActive(!isUnlock);
            btnDetails.gameObject.SetActive(isUnlock);
        }

        public void UpdateShow()
        {
            // Needs SetData to have run once, since it reuses the stored hero and unlock state.
            SetData(heroLobbyData, isUnlock);
        }

        ItemAry<EquipSlot> itemAry_EquipSlot;
        PlayerData_Hero currentHeroData;
        /// <summary>
        /// Sets each slot's equip type from its position, starting at 1, then clears and disables
        /// every slot. Only a hero found in PlayerData.allHero gets equipment shown and click
        /// handlers, so a locked hero's slots stay empty.
        /// </summary>
        private void ShowEquips()
        {
            currentHeroData = PlayerData.allHero.GetHero(heroLobbyData.heroLvData.heroConfigData.heroId);
            int index = 1;
            foreach (var item in itemAry_EquipSlot.items)
            {
                item.SetEquipType(index);
                item.SetActive_Equip(false);
                item.SetIsCanClickEquip(false);
                index++;
            }
            if (currentHeroData != null)
            {
                foreach (var item in itemAry_EquipSlot.items)
                {
                    // FirstOrDefault takes the first equipment of the slot's type and gives null
                    // for an empty slot.
                    var playerData_Equip = currentHeroData.heroEquips.FirstOrDefault(equipData => equipData.equipType == item.equipType);
                    if (playerData_Equip != null)
                    {
                        item.UpdateEquipUI(playerData_Equip);
                    }
                    // playerData_Equip is declared inside the loop, so each handler keeps its own
                    // slot's equipment. Setting UIEquipInfo.onClickEvent routes the popup's
                    // buttons back to OnClick_UIEquipInfoBtn on this view.
                    item.Set_OnClick((slot) =>
                    {
                        UIEquipInfo.onClickEvent = OnClick_UIEquipInfoBtn;

                        if (playerData_Equip != null)
                        {
                            /// 卸下装备
                            AssetManager.Instance.Open<UIEquipInfo>(playerData_Equip, UIEquipInfo.ShowMode.EquipStrip);
                        }
                        else
                        {
                            /// 装备装载
                            UIEquipList.equipInfoShowMode = UIEquipInfo.ShowMode.EquipWear;
                            AssetManager.Instance.Open<UIEquipList>(item.equipType, currentHeroData.heroId);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 添加到装备详细按钮组事件
        /// </summary>
        private void OnClick_UIEquipInfoBtn(PlayerData_Equip equipData, UIEquipInfo.ClickType clickType)
        {
            Debug.Log($"点击了=》{clickType}");
            // Both equipment popups are closed first, whichever one raised the click.
            AssetManager.Instance.Close<UIEquipInfo>();
            AssetManager.Instance.Close<UIEquipList>();
            switch (clickType)
            {
                case UIEquipInfo.ClickType.EquipWear:
                    // Wearing takes the item out of the inventory through EquipWear and stores the
                    // returned record on the hero. Stripping does the reverse, re-adding the item
                    // to the inventory with its ID, star level and star experience. Both cases
                    // re-render and save.
                    PlayerData_Equip playerData_Equip = PlayerData.allEquips.EquipWear(equipData);
                    currentHeroData.heroEquips.Add(playerData_Equip);
                    SetData(heroLobbyData, isUnlock);
                    Saveable<PlayerData>.Save(true);
                    break;
                case UIEquipInfo.ClickType.EquipStrip:
                    currentHeroData.heroEquips.Remove(equipData);
                    PlayerData.allEquips.AddEquip(equipData.equipID, equipData.starLv, equipData.starExp);
                    SetData(heroLobbyData, isUnlock);
                    Saveable<PlayerData>.Save(true);
                    break;
                // Enhancement is not handled here; the screen's Lobby_OnClose_UIEquipIntensify
                // listener refreshes the details instead.
                case UIEquipInfo.ClickType.EquipIntensify:
                    break;
            }
        }

        /// <summary>
        /// Rich-text template. Skill_Name, Skill_Lv, Skill_NextLv and SkillDetails are replaced in
        /// SetData, and #628fda is the color swapped out for max-level skills.
        /// </summary>
        const string skillDetails_template = "<color=#F76A9C><size=25>Skill_Name</size></color><color=#03d5e6><size=22>Skill_Lv</size></color><color=#628fda><size=16>(Skill_NextLv)</size></color>\r\n<size=18>SkillDetails</size>\r\n";

        StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// 当前英雄 技能满级级别
        /// </summary>
        int skillMaxLv;

        /// <summary>
        /// One skill entry: the text sits on the item's root object and the icon on its imgIcon
        /// child.
        /// </summary>
        public class SkillDescItem : ItemBaseUI
        {
            internal UIText uiText { get; private set; }

            internal Image imgIcon { get; private set; }


            public override void InitFind(Transform transform)
            {
                base.InitFind(transform);
                uiText = transform.GetComponent<UIText>();
                imgIcon = transform.Find("imgIcon").GetComponent<Image>();
            }
        }

        internal void SetActive(bool v)
        {
            // Shows or hides the whole panel, and does nothing if no transform was given.
            if (transform != null)
            {
                transform.gameObject.SetActive(v);
            }
        }
    }
}
