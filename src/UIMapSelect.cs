/*
 * Shows one card per map config and a detail panel for the chosen card, and lets the player pick
 * or unlock a map. OnShow first finds the components and builds the card pool and detail view
 * once. It then rebuilds every card from ConfigManager.Maps and PlayerData and reselects the
 * current card. Selecting a card enlarges it, shrinks the previous one, fills ViewMapDetails and,
 * when the map is unlocked but not yet the saved map, makes it the saved map at once through
 * OnClick_btnSelectMap. Unlocking goes through a UIPromptBool dialog that spends diamonds, and
 * messages broadcast elsewhere trigger refreshes while the screen is enabled.
 */
using UnityEngine;
using JalleLix.UI;
using UnityEngine.UI;
using Configs;
using DG.Tweening;
using UnityEngine.Events;
/// <summary>
/// 地图选择界面
/// </summary>
public class UIMapSelect : UIBase
{
    #region UI组件声明
    /// <summary>
    /// Looked up by path in InitFind on every OnShow, so the prefab must contain these child paths.
    /// </summary>
    Transform mapCardParent;
    Button btnSelectMap;
    Transform viewMapDetails;
    Button btnLeft;
    Button btnRight;
    Button btnClose;
    #endregion

    #region 成员变量
    //地图卡表
    public class MapCardItem : ItemBaseUI
    {
        /// <summary>
        /// One map card in the bottom list. SetData fills it from the map config and the player's
        /// record for that map; UpdateShowCards passes a null record for a locked map and sets
        /// isUnlock to match.
        /// </summary>
        Image imgMapIcon;
        Image imgSelectedStyle;
        UIText textSelectedStyle;
        Transform lockStyle, redDot;
        /// <summary>
        /// Set by UpdateShowCards to UIMapSelect.OnClick_CardItem on every refresh; the card passes
        /// itself so the screen knows which one was tapped.
        /// </summary>
        internal System.Action<MapCardItem> onClickCardItem;
        internal bool isUnlock;
        internal PlayerData_MapLevel playerMapData { get; private set; }
        internal Map configMapData { get; private set; }
        bool isShow_redDot;
        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            imgMapIcon = transform.Find("imgMapIcon").GetComponent<Image>();
            imgSelectedStyle = transform.Find("imgMapIcon/imgSelectedStyle").GetComponent<Image>();
            textSelectedStyle = transform.Find("textSelectedStyle").GetComponent<UIText>();

            lockStyle = transform.Find("lockStyle");
            redDot = transform.Find("redDot");
        }

        protected override void OnClick_btnItem()
        {
            base.OnClick_btnItem();

            onClickCardItem?.Invoke(this);
        }
        //选中动画
        internal void ShowSelectAnm()
        {
            // Both tweens take 0.3 s on the card's own transform; SelectCard shrinks the previous
            // card with ResetSize before enlarging the new one.
            transform.DOScale(1.2f, 0.3f);
        }
        internal void ResetSize()
        {
            transform.DOScale(1f, 0.3f);
        }
        internal void SetData(Map data, bool isUnlock, PlayerData_MapLevel playerMapData)
        {
            this.playerMapData = playerMapData;
            this.configMapData = data;

            this.isUnlock = isUnlock;

            lockStyle.gameObject.SetActive(!isUnlock);
            // The selected marker compares against the saved current map id, not against the card
            // tapped on this screen, so it only moves after UpdateShowCards runs again.
            textSelectedStyle.gameObject.SetActive(data.mapId == PlayerData.currentSelectedMapID);
            imgSelectedStyle.gameObject.SetActive(data.mapId == PlayerData.currentSelectedMapID);

            //红点显示
            isShow_redDot = isUnlock && !playerMapData.isGetFirstFinishAward && playerMapData.succeedLevelCount > 0;
            // The red dot means a first-clear award is waiting: the map is unlocked, the award is
            // not yet taken and at least one level is won. The unlock test comes first, so a
            // locked card's null record is never read.
            redDot.gameObject.SetActive(isShow_redDot);
        }
    }
    //地图/章节详情表现
    public class ViewMapDetails
    {
        /// <summary>
        /// Detail panel for the selected map, owned by UIMapSelect and refreshed through SetData;
        /// the constructor finds its children and registers its buttons once.
        /// </summary>
        public Transform transform;
        //选择关卡界面
        Image imgMapIcon;
        Button btnLookAward;
        Transform redDot;
        UIText textMapName, textMapInfo;
        //未解锁图标样式
        Transform lockStyleBg;
        Button btnUnlock;
        UIText textUnlockDiamond, textUnlockPreMapId;

        PlayerData_MapLevel playerMapData;
        Map mapData;
        bool isUnlock;
        bool hasDiamond;
        bool hasSucceedPreMap;
        string promptStr;
        //初始化UI组件
        public ViewMapDetails(Transform transform)
        {
            this.transform = transform;
            InitFind(transform);
            UIEventAdd();
        }

        void InitFind(Transform transform)
        {
            imgMapIcon = transform.Find("imgMapIcon").GetComponent<Image>();
            btnLookAward = transform.Find("btnLookAward").GetComponent<Button>();
            redDot = transform.Find("btnLookAward/redDot");
            textMapName = transform.Find("textMapName").GetComponent<UIText>();
            textMapInfo = transform.Find("textMapInfo").GetComponent<UIText>();
            //未解锁图标样式
            lockStyleBg = transform.Find("lockStyleBg");
            btnUnlock = lockStyleBg.Find("btnUnlock").GetComponent<Button>();
            textUnlockDiamond = lockStyleBg.Find("textUnlockDiamond").GetComponent<UIText>();
            textUnlockPreMapId = lockStyleBg.Find("textUnlockPreMapId").GetComponent<UIText>();
            // Hidden at build time; SetData sets its state for each map.
            redDot.gameObject.SetActive(false);
            // Clearing first leaves exactly one unlock listener on the button.
            btnUnlock.onClick.RemoveAllListeners();
            btnUnlock.onClick.AddListener(OnClick_btnUnlock);
        }
        //解锁点击
        void OnClick_btnUnlock()
        {
            // hasDiamond, hasSucceedPreMap and promptStr are computed by SetData for a locked map,
            // so SetData must have run for the map shown. The diamond check comes first, so a
            // player short on both only sees the diamond prompt.
            if (!hasDiamond)
            {
                AssetManager.Instance.Open<UIPrompt>("钻石不足！");
                return;
            }
            //判断开启该地图的前置条件，要求玩家满足一些基础条件
            //1、前一个地图的所有关卡，玩家成功通关了一个(可配置通关数量)
            if (!hasSucceedPreMap)
            {
                AssetManager.Instance.Open<UIPrompt>(promptStr);
                return;
            }

            // The id is captured now; the cost inside the callback is read from the mapData field
            // when the player answers.
            var mapId = mapData.mapId;
            System.Action<bool> onClickAction = (isConfirm) =>
                   {
                       if (isConfirm)
                       {
                           // The cost is checked again at confirm time; if Cost returns false
                           // nothing is unlocked, but the dialog is still closed below.
                           if (PlayerData.diamond.Cost(mapData.unlockCostDiamond, (b) => { }))
                           {
                               PlayerData.allMapLevel.AddMap(mapId);
                               PlayerData.currentSelectedMapID = mapId;
                               Messenger.Broadcast("Lobby_UpdateSelectMap");
                               AssetManager.Instance.Open<UIMapSelect>();
                               AssetManager.Instance.Open<UIPrompt>("解锁地图成功~");
                               SoundManager.Instance.PlaySound("diTuJieSuo");
                           }
                       }
                       // Runs for both answers, after any unlock work.
                       AssetManager.Instance.Close<UIPromptBool>();
                   };
            //询问是否解锁
            AssetManager.Instance.Open<UIPromptBool>($"确定消耗钻石x{mapData.unlockCostDiamond}解锁该地图吗？", onClickAction);
        }
        //设置表现
        internal void SetData(Map mapData,
            bool isUnlock, PlayerData_MapLevel playerMapData)
        {
            // Stored so OnClick_btnUnlock and the award close callback can reuse them.
            this.playerMapData = playerMapData;
            this.mapData = mapData;
            this.isUnlock = isUnlock;

            textMapName.SetText(mapData.mapName);
            //文本转id
            var descData = (Desc)null;
            // mapData.desc is a key into the description table; a missing key leaves descData null
            // and shows the fallback text.
            ConfigManager.Descs.TryGetValue(mapData.desc, out descData);
            textMapInfo.SetText(descData != null ? descData.cn : "暂无地图说明");
            //底部样式
            lockStyleBg.gameObject.SetActive(!isUnlock);
            //红点提示
            if (!isUnlock)
            {
                textUnlockDiamond.SetText(mapData.unlockCostDiamond.ToString());
                // The red colours here mirror the checks OnClick_btnUnlock repeats: the player
                // cannot afford the cost, or has not won a level of the previous map.
                hasDiamond = PlayerData.diamond.IsCanCost(mapData.unlockCostDiamond);
                textUnlockDiamond.color = hasDiamond ? Color.white : Color.red;
                //判断是否有前置地图
                var preMapData = PlayerData.allMapLevel.GetMap(mapData.preMapId);

                ConfigManager.Maps.TryGetValue(mapData.preMapId, out var preMapCfg);
                // The previous map counts as done once its record exists and succeedLevelCount is
                // above zero, so one won level is enough; no record gives false.
                hasSucceedPreMap = preMapData != null && preMapData.succeedLevelCount > 0;
                textUnlockPreMapId.color = hasSucceedPreMap ? Color.white : Color.red;

                promptStr = $"需要先通关【{preMapCfg?.mapName}】";
                // With no config for the previous map the hint stays blank, though promptStr is
                // still used by the unlock click.
                textUnlockPreMapId.SetText(preMapCfg != null ? promptStr : "");
                redDot.gameObject.SetActive(false);
            }
            else
            {
                //是否满足领奖条件
                var isShowRedDot = !playerMapData.isGetFirstFinishAward && playerMapData.succeedLevelCount > 0;
                // Only reached for an unlocked map, where playerMapData comes from an existing
                // record; uses the same award rule as the card's red dot.
                redDot.gameObject.SetActive(isShowRedDot);
            }
        }

        //UI事件添加
        void UIEventAdd()
        {
            btnLookAward.onClick.AddListener(OnClick_btnLookAward);
        }
        //点击查看
        void OnClick_btnLookAward()
        {
            // The static close hook makes the award window refresh this panel when it closes, so a
            // claimed award clears the red dot; the hook then clears itself.
            UIFirstFinishAward.onClose = OnClose_UIFirstFinishAward;
            AssetManager.Instance.Open<UIFirstFinishAward>(this.playerMapData);
        }
        void OnClose_UIFirstFinishAward()
        {
            SetData(mapData, isUnlock, playerMapData);
            UIFirstFinishAward.onClose = null;
        }

        internal void SetActive(bool v)
        {
            if (transform != null)
                transform.gameObject.SetActive(v);
        }
    }
    /// <summary>
    /// Card pool under mapCardParent; the left and right buttons index its items list by sibling
    /// index.
    /// </summary>
    ItemAry<MapCardItem> itemCards;
    ViewMapDetails viewMapDetailsCs;
    /// <summary>
    /// The card currently enlarged and shown in the detail panel; null until a card matching the
    /// saved map id is selected.
    /// </summary>
    MapCardItem currentCard;
    #endregion


    void InitFind(Transform transform)
    {
        mapCardParent = transform.Find("bottom/Scroll View/Viewport/mapCardParent");
        btnSelectMap = transform.Find("bottom/btnSelectMap").GetComponent<Button>();

        viewMapDetails = transform.Find("viewMapDetails");
        btnLeft = transform.Find("btnLeft").GetComponent<Button>();
        btnRight = transform.Find("btnRight").GetComponent<Button>();
        btnClose = transform.Find("MainTop/btnClose").GetComponent<Button>();

        // InitFind runs on every OnShow; these guards build the pool and the detail view only on
        // the first call.
        if (itemCards == null)
        {
            itemCards = new ItemAry<MapCardItem>(mapCardParent);
        }
        if (viewMapDetailsCs == null)
        {
            viewMapDetailsCs = new ViewMapDetails(viewMapDetails);
            // Stays hidden until UpdateMapDetails shows it for a selected card.
            viewMapDetails.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        // Listeners are added once in Start rather than in OnShow, so repeated shows don't stack
        // handlers.
        UIEventAdd();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes both handlers and saves player data
        // when the screen is disabled.
        Messenger.AddListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
        Messenger.AddListener("Lobby_OnGetMapFinishAward", Lobby_OnGetMapFinishAward);
    }


    private void OnDisable()
    {
        Messenger.RemoveListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
        Messenger.RemoveListener("Lobby_OnGetMapFinishAward", Lobby_OnGetMapFinishAward);
        Saveable<PlayerData>.Save();
    }

    //领取首通奖励，刷新当前界面，设置为已领取，且可以继续切换到下一个地图
    void Lobby_OnGetMapFinishAward()
    {
        // Rebuilding the cards also reselects the saved map's card, which refreshes the detail
        // panel.
        UpdateShowCards();
    }

    //金币等发生变化，刷新UI界面
    void OnUpdateTopAssetUI()
    {
        // A currency change reruns OnShow, so the diamond colour in the panel follows the new
        // balance.
        OnShow();
    }

    public override void OnShow(params object[] args)
    {
        InitFind(transform);

        UpdateShowCards();
        // Reselects the current card after the rebuild so its scale and details are applied again.
        if (currentCard != null)
        {
            SelectCard(currentCard);
        }
    }

    private void UpdateShowCards()
    {
        // Resizes the pool to the number of map configs and hides every item; each loop pass then
        // takes one hidden item, so each config gets its own card in the order the dictionary
        // enumerates.
        itemCards.UpdateItemCount(ConfigManager.Maps.Count);
        itemCards.SetActiveAll(false);
        //根据章节地图配置表来进行解锁
        foreach (var keyValue in ConfigManager.Maps)
        {
            var card = itemCards.GetActiveFalseItem();

            var mapData = keyValue.Value;
            var checkMapData = PlayerData.allMapLevel.GetMap(keyValue.Value.mapId);
            // A map is unlocked exactly when the player has a record for it; that record, possibly
            // null, is handed to the card.
            var isUnlock = (checkMapData != null);

            card.SetData(mapData, isUnlock, checkMapData);
            // Reassigned on each refresh because cards are reused from the pool.
            card.onClickCardItem = OnClick_CardItem;

            card.SetActive(true);

            //初始化选中
            if (mapData.mapId == PlayerData.currentSelectedMapID)
            {
                // Only the card whose id equals the saved map id is selected here; if no config
                // matches, currentCard keeps its earlier value.
                SelectCard(card);
            }
        }
    }
    //关卡卡片点击
    void OnClick_CardItem(MapCardItem card)
    {
        SelectCard(card);
    }
    //选中该卡片
    void SelectCard(MapCardItem card)
    {
        //上一张卡复位
        if (currentCard != null)
        {
            // Shrinks the previously selected card; on the first selection there is none.
            currentCard.ResetSize();
        }
        currentCard = card;
        currentCard.ShowSelectAnm();

        //更新地图详情表现
        var isUnlock = card.isUnlock;

        // The panel shows config text for every card, locked or not; the select button below
        // appears only for unlocked maps.
        UpdateMapDetails(card.configMapData, isUnlock, card.playerMapData);

        //是否解锁该地图
        btnSelectMap.gameObject.SetActive(isUnlock);

        // Choosing an unlocked card that is not the saved map makes it the saved map at once.
        // OnClick_btnSelectMap then rebuilds the cards, and the nested SelectCard call stops here
        // because the ids now match.
        if (card != null && card.isUnlock && card.configMapData.mapId != PlayerData.currentSelectedMapID)
        {
            currentCard = card;
            OnClick_btnSelectMap();
        }
    }
    //表现更新
    public void UpdateMapDetails(Map mapData, bool isUnlock, PlayerData_MapLevel playerMapData)
    {
        // A null config hides the panel instead of filling it.
        if (mapData != null)
        {
            viewMapDetailsCs.SetData(mapData, isUnlock, playerMapData);
        }
        viewMapDetailsCs.SetActive(mapData != null);
    }
    private void UIEventAdd()
    {
        btnSelectMap.onClick.AddListener(OnClick_btnSelectMap);
        btnLeft.onClick.AddListener(OnClick_btnLeft);
        btnRight.onClick.AddListener(OnClick_btnRight);
        btnClose.onClick.AddListener(OnClick_btnClose);
    }
    //选择当前地图按钮
    private void OnClick_btnSelectMap()
    {
        // Does nothing when the current card is already the saved map. Otherwise it saves the new
        // id, notifies the lobby and rebuilds the cards so their selected markers move.
        if (currentCard != null && currentCard.configMapData.mapId != PlayerData.currentSelectedMapID)
        {
            PlayerData.currentSelectedMapID = currentCard.configMapData.mapId;
            Saveable<PlayerData>.Save();
            Messenger.Broadcast("Lobby_UpdateSelectMap");
            UpdateShowCards();
            //更新后，保持跳转到当前的地图卡上
            if (currentCard != null)
            {
                SelectCard(currentCard);
            }
        }
    }
    void OnClick_btnLeft()
    {
        // Moves to the card one sibling to the left and wraps from the first to the last: with 5
        // children, index 0 becomes 4. Needs a current card and relies on items being in sibling
        // order.
        var siblingIndex = currentCard.transform.GetSiblingIndex();
        siblingIndex--;
        if (siblingIndex < 0) siblingIndex = mapCardParent.childCount - 1;
        var leftCard = itemCards.items[siblingIndex];
        SelectCard(leftCard);
    }
    void OnClick_btnRight()
    {
        // Mirror of the left button: with 5 children, index 4 wraps to 0.
        var siblingIndex = currentCard.transform.GetSiblingIndex();
        siblingIndex++;
        if (siblingIndex >= mapCardParent.childCount) siblingIndex = 0;
        var rightCard = itemCards.items[siblingIndex];
        SelectCard(rightCard);
    }
    void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIMapSelect>();
    }
}
