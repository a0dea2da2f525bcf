/*
 * Shows the shop's reward entries, lets the player claim each one by watching a rewarded ad, rolls
 * a reward multiplier and credits the reward to PlayerData. OnShow builds one ShopItem per child
 * of itemParent (only once), then pairs each ConfigManager.Shops row with its ShopItem by id
 * string and with its PlayerData.shops record. A claim runs button → ad prompt → GroMoreManager
 * reward callback → GetAward, which picks the multiplier, credits exp, coin, diamond or equipment,
 * saves, redraws the entry and opens UIShopGetResult with the entry's ShopResultData. The claim
 * count and miss streak live in the player's PlayerData_Shop record, which
 * Saveable<PlayerData>.Save writes after every claim.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using JalleLix;
using JalleLix.UI;

public class UIShop : UIBase
{
    /// <summary>
    /// Keyed by child object name, so a child must be named with its shop id (e.g. "3") for
    /// GetItemUI to find it.
    /// </summary>
    private readonly Dictionary<string, ShopItem> dicItems = new Dictionary<string, ShopItem>();
    [SerializeField] Transform itemParent;
    [SerializeField] UIButton btnClose;
    [SerializeField] UIButton btnOpenCDKey;

    public override void OnShow(params object[] args)
    {
        this.InitFind(); 
        // Called before RefreshItems reads any record through PlayerData.shops.Get.
        PlayerData.shops.Init();
        this.RefreshItems();
    }

    /// <summary>
    /// 刷新商品
    /// </summary>
    private void RefreshItems()
    {
        // An entry is shown only when both its UI and its player record exist; otherwise its UI,
        // if any, is hidden and one red prompt opens per failing row.
        foreach (var item in ConfigManager.Shops)
        {
            var shopItemConfig = item.Value;
            var shopItemUI = this.GetItemUI(shopItemConfig.shopItemId);
            var playerData_Shop = PlayerData.shops.Get(shopItemConfig.shopItemId);
            if (shopItemUI != null && playerData_Shop != null)
            {
                shopItemUI.SetData(shopItemConfig,playerData_Shop);
                shopItemUI.SetActive(true);
            }
            else
            {
                if (shopItemUI != null)
                {
                    shopItemUI.SetActive(false);
                }
                AssetManager.Instance.Open<UIPrompt>("<color=red>商品异常</color>");
            }
        }
    }

    private ShopItem GetItemUI(int shopItemId)
    {
        string key = shopItemId.ToString();
        if (dicItems.ContainsKey(key))
        {
            return dicItems[key];
        }
        return null;
    }

    private void InitFind()
    {
        // Runs once: after the first show the dictionary is non-empty, so children added under
        // itemParent later are never picked up and the listeners are not re-added.
        if (dicItems != null && dicItems.Count > 0)
        {
            return;
        }
        for (int i = 0; i < itemParent.childCount; i++)
        {
            var trf = itemParent.GetChild(i);

            ShopItem item = new ShopItem();
            item.InitFind(trf);
            dicItems.Add(trf.name, item);
        }

        // RemoveAllListeners before AddListener keeps exactly one handler per button.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(this.OnClick_btnClose);

        btnOpenCDKey.onClick.RemoveAllListeners();
        btnOpenCDKey.onClick.AddListener(this.OnClick_btnOpenCDKey);

    }
    private void OnClick_btnOpenCDKey()
    {
        AssetManager.Instance.Open<UICDKey>();
    }
    void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIShop>();

        // Also closes the result popup in case it is still open over the shop.
        AssetManager.Instance.Close<UIShopGetResult>();
    }
    private void Start()
    {
    }

    /// <summary>
    /// 商店背包条目
    /// </summary>
    public class ShopItem : ItemBaseUI
    {
        /// <summary>
        /// One result object per entry, reused by every claim; UIShopGetResult receives this same
        /// instance, not a copy.
        /// </summary>
        UIShop.ShopResultData shopResultData = new UIShop.ShopResultData();
        private Image imgShopIcon;
        private UIText textShopContent;
        private UIText textGetCount;
        private UIButton btnAdGet;
        private UIText textShopBonusPrompt;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            imgShopIcon = transform.Find("imgShopIcon").GetComponent<Image>();
            textShopContent = transform.Find("textShopContent").GetComponent<UIText>();
            btnAdGet = transform.Find("btnAdGet").GetComponent<UIButton>();
            textGetCount = transform.Find("btnAdGet/textGetCount").GetComponent<UIText>();
            textShopBonusPrompt = transform.Find("textShopBonusPrompt").GetComponent<UIText>();

            // Added only here, and InitFind runs once per entry, so each click fires one handler.
            btnAdGet.onClick.AddListener(this.OnClick_btnAdGet);
        }
        private void OnClick_btnAdGet()
        {
            // Checked at click time because SetData only recolours the counter and never disables
            // the button.
            if (this.playerData_Shop.getCount >= this.shopItemConfig.dailyTimes)
            {
                AssetManager.Instance.Open<UIPrompt>("该奖励领取已达到今日上限！~");
                return;
            }
            // Runs when the ad prompt closes; true starts the ad, and the prompt is closed either
            // way.
            Action<bool> onCloseAction = (isLookAd) =>
            {
                if (isLookAd)
                {
                    OpenLookAd(shopItemConfig.shopItemName, 1);
                }
                AssetManager.Instance.Close<UIPromptAD>();
            };
            AssetManager.Instance.Open<UIPromptAD>("观看广告可以免费获得对应商品，\n是否观看？", onCloseAction);
        }

        private void OpenLookAd(string rewardName, int rewardCount, string extraData = "")
        {
            // Only OnReward grants anything; load or play failures just show the error message and
            // leave all counts unchanged.
            GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
                .OnLoadFail((ret) =>
                {
                    AssetManager.Instance.Open<UIPromptConfirm>("加载广告失败：\n" + ret.Message);
                })
                .OnLoadSuccess((ret) =>
                {
                })
                .OnPlayFail((ret) =>
                {
                    AssetManager.Instance.Open<UIPromptConfirm>("播放广告失败：\n" + ret.Message);
                })
                .OnPlaySuccess((ret) =>
                {
                })
                .OnReward((ret) =>
                {
                    // Ad-watch count and achievement badge are updated before the reward is
                    // applied.
                    PlayerData.CacheLookAdSucceedNum();
                    AssetManager.Instance.Open<UIAchievement>(false);
                    Messenger.Broadcast("Lobby_Update_btnAchievement_RedDot");

                    this.GetAward();
                });
        }

        /// <summary>
        /// 获取奖励
        /// </summary>
        private void GetAward()
        {
            // Reset clears the amounts and equip list from the last claim but leaves the config_*
            // values and resultType as they were.
            shopResultData.Reset();
            this.isGetBonus = false;
            this.awardMultiplyingPower = 1;
            // Sure bonus on the record's first claim or after bonusMaxTimes - 1 misses in a row;
            // e.g. bonusMaxTimes 4 and notGetBonusCount 3 force a bonus.
            if (this.playerData_Shop.getCount == 0 || this.playerData_Shop.notGetBonusCount >= this.shopItemConfig.bonusMaxTimes - 1)
            {
                this.isGetBonus = true;
                // A guaranteed bonus ends the miss streak too.
                this.playerData_Shop.notGetBonusCount = 0;
                if (this.playerData_Shop.getCount == 0)
                {
                    // Int Random.Range excludes the upper bound, hence +1: firstBonusRate {2, 3}
                    // yields 2 or 3.
                    this.awardMultiplyingPower = UnityEngine.Random.Range(this.shopItemConfig.firstBonusRate[0], this.shopItemConfig.firstBonusRate[1]+1);
                }
                else
                {
                    this.awardMultiplyingPower = UnityEngine.Random.Range(this.shopItemConfig.otherBonusRate[0], this.shopItemConfig.otherBonusRate[1]+1);
                }
            }
            else
            {
                // Random.value lies in [0, 1]; with bonusProp 0.2 about one claim in five wins
                // outside the sure cases.
                this.randomBonusRate = UnityEngine.Random.value;
                this.isGetBonus = this.randomBonusRate < this.shopItemConfig.bonusProp;
                if (isGetBonus)
                {
                    this.awardMultiplyingPower = UnityEngine.Random.Range(this.shopItemConfig.otherBonusRate[0], this.shopItemConfig.otherBonusRate[1]+1);
                    // A won bonus resets the miss streak.
                    this.playerData_Shop.notGetBonusCount = 0;
                }
                else
                {
                    this.playerData_Shop.notGetBonusCount++;
                }
            }

            // Credits the reward and bumps getCount before the popup opens, so the popup reads
            // final values.
            this.GetAward(this.awardMultiplyingPower);

            AssetManager.Instance.Open<UIShopGetResult>(this.shopResultData);
        }

        /// <summary>
        /// 获取奖励
        /// </summary>
        private void GetAward(int awardMultiplyingPower)
        {
            // Reads the field, which equals the argument because GetAward() passes the field in.
            shopResultData.awardMultiplyingPower = this.awardMultiplyingPower;
            // Ids 1–3 add base amount × multiplier to one currency, e.g. exp 50 at ×3 adds 150; id
            // 4 draws equipment; any other id credits nothing but still counts as a claim.
            if (shopItemConfig.shopItemId == 1)
            {
                lastGetAwardValue = shopItemConfig.exp * awardMultiplyingPower;
                shopResultData.last_exp= lastGetAwardValue;
                shopResultData.config_exp = shopItemConfig.exp;
                PlayerData.exp.Add(lastGetAwardValue, true);
                shopResultData.Set_resultType(ShopResultType.exp);
            }
            else if (shopItemConfig.shopItemId == 2)
            {
                lastGetAwardValue = shopItemConfig.gold * awardMultiplyingPower;
                shopResultData.last_gold = lastGetAwardValue;
                shopResultData.config_gold = shopItemConfig.gold;
                PlayerData.coin.Add(lastGetAwardValue, true);
                shopResultData.Set_resultType(ShopResultType.gold);
            }
            else if (shopItemConfig.shopItemId == 3)
            {
                lastGetAwardValue = shopItemConfig.diamond * awardMultiplyingPower;
                shopResultData.last_diamond = lastGetAwardValue;
                shopResultData.config_diamond = shopItemConfig.diamond;
                PlayerData.diamond.Add(lastGetAwardValue, true);
                shopResultData.Set_resultType(ShopResultType.diamond);
            }
            else if (shopItemConfig.shopItemId == 4)
            {
                this.GetAwardEquips(awardMultiplyingPower);
                shopResultData.Set_resultType(ShopResultType.equips);
            }
            // Counted after the reward is credited, then the whole PlayerData is saved right away.
            this.playerData_Shop.getCount++;
            Saveable<PlayerData>.Save(true);

            // Redraws the counter and bonus prompt from the new counts.
            this.SetData(shopItemConfig, playerData_Shop);
        }

        /// <summary>
        /// 获取装备奖励
        /// </summary>
        /// <param name="awardMultiplyingPower"></param>
        private void GetAwardEquips(int awardMultiplyingPower)
        {
            var randomEquipIds= this.shopResultData.listRandomEquipIds;
            var equipIds = shopItemConfig.equipIds;
            int getGoldCount = 0;
            //循环装备的数量==倍数
            while (randomEquipIds.Count < awardMultiplyingPower)
            {
                // RandomHelp.RandomItem picks a value from equipIds, which is then used as a key
                // into ConfigManager.Equips; an unknown key adds nothing and the loop draws again.
                int randomIndex = RandomHelp.RandomItem(equipIds);
                ConfigManager.Equips.TryGetValue(randomIndex, out Configs.Equip equip);
                if (equip != null)
                {
                    //金裝 最多 1個
                    if (equip.quality >= 4)
                    {
                        // A second quality-4+ draw is thrown away and redrawn, so a ×3 claim
                        // yields at most one such equip.
                        if (getGoldCount >= 1)
                        {
                            continue;
                        }
                        getGoldCount++;
                    }
                    // This list belongs to shopResultData, which is how UIShopGetResult learns the
                    // drawn ids.
                    randomEquipIds.Add(randomIndex);
                    //把获得的装备添加到玩家装备中
                    PlayerData.allEquips.AddEquip(randomIndex, 0, 0);
                }
            }
        }

        /// <summary>
        /// Static, so every entry shares one builder; SetData clears it before each use.
        /// </summary>
        private static readonly StringBuilder stringBuilder = new StringBuilder();
        private Configs.Shop shopItemConfig;
        private PlayerData_Shop playerData_Shop;
        private float randomBonusRate;
        private bool isGetBonus;
        private int awardMultiplyingPower;
        private int lastGetAwardValue;

        internal void SetData(Configs.Shop shopItemConfig, PlayerData_Shop playerData_Shop)
        {
            this.shopItemConfig = shopItemConfig;
            this.playerData_Shop = playerData_Shop;

            if (shopItemConfig.shopItemId == 1)
            {
                textShopContent.SetText(shopItemConfig.exp.ToString());
            }
            else if (shopItemConfig.shopItemId == 2)
            {
                textShopContent.SetText(shopItemConfig.gold.ToString());
            }
            else if (shopItemConfig.shopItemId == 3)
            {
                textShopContent.SetText(shopItemConfig.diamond.ToString());
            }
            else if (shopItemConfig.shopItemId == 4)
            {
                textShopContent.SetText(shopItemConfig.shopItemName);
            }
            stringBuilder.Clear();
            // Builds "(getCount/dailyTimes)", e.g. "(2/5)"; when the count reaches the cap the
            // whole text is wrapped in a red color tag.
            stringBuilder.Append("(")
                .Append(playerData_Shop.getCount).Append("/")
                .Append(shopItemConfig.dailyTimes).Append(")");
            if (playerData_Shop.getCount >= shopItemConfig.dailyTimes)
            {
                stringBuilder.Insert(0, "<color=#E04545>");
                stringBuilder.Append("</color>");
            }
            textGetCount.SetText(stringBuilder.ToString());

            // Mirrors GetAward's sure-bonus test, so the prompt shows 100% exactly when the next
            // claim is a guaranteed bonus.
            if (playerData_Shop.getCount == 0 || playerData_Shop.notGetBonusCount >= this.shopItemConfig.bonusMaxTimes - 1)
            {
                textShopBonusPrompt.SetText("100%概率多倍奖励");
            }
            else
            {
                // Truncates: 0.355 becomes 35.
                int bonusProp = (int)(shopItemConfig.bonusProp * 100);
                textShopBonusPrompt.SetText(string.Format("{0}%概率多倍奖励", bonusProp));
            }

            // The limit state overwrites the bonus text set above; the colour is set in both
            // branches.
            if (playerData_Shop.getCount >= shopItemConfig.dailyTimes)
            {
                textShopBonusPrompt.SetText("今日次数已用光");
                ColorUtility.TryParseHtmlString("#FF1700", out Color color);
                textShopBonusPrompt.color = color;
            }
            else
            {
                ColorUtility.TryParseHtmlString("#FF00F0", out Color color);
                textShopBonusPrompt.color = color;
            }
        }
    }

    /// <summary>
    /// Values 1–4 coincide with shopItemId 1–4, but GetAward(int) maps them by explicit branches,
    /// not by cast.
    /// </summary>
    public enum ShopResultType
    {
        None = 0,
        exp,
        gold,
        diamond,
        equips,
    }
    /// <summary>
    /// 奖励结果数据
    /// </summary>
    public class ShopResultData
    {
        public int awardMultiplyingPower;
        public int last_exp;
        public int last_gold;
        public int last_diamond;
        /// <summary>
        /// Unmultiplied base amounts; Reset does not clear them.
        /// </summary>
        internal int config_diamond;
        internal int config_gold;
        internal int config_exp;

        public ShopResultType resultType { get; private set;}
        public List<int> listRandomEquipIds = new List<int>();
        public void Reset()
        {
            awardMultiplyingPower = 1;
            last_exp = 0;
            last_gold = 0;
            last_diamond = 0;
            listRandomEquipIds.Clear();
        }

        internal void Set_resultType(ShopResultType resultType)
        {
            this.resultType = resultType;
        }
    }
}
