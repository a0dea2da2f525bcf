/*
 * Keeps the top bar's coin, experience and diamond labels in step with PlayerData. Each label is
 * wrapped in a TextItem that remembers the last shown value and can count up or down to a new
 * value with a linear long tween. Enabling the bar snaps all three labels without animation. After
 * that, each UpdateTopAssetUI message re-reads PlayerData and animates whichever values changed.
 * The add buttons open the shop in Release mode and otherwise add fixed amounts to PlayerData.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class TopAssetUI : MonoBehaviour
{
    [System.Serializable]
    public class CacheData
    {
        public long exp;
        public long coin;
        public long diamond;
    }

    //UI
    private UIText textCoin;
    private UIText textExp;
    private UIText textDiamond;

    private Button btnAddDiamond;
    private Button btnAddExp;
    private Button btnAddCoin;
    /// <summary>
    /// Copied into each TextItem in Awake, so later changes to this field do not affect running
    /// items.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float anmTime = 0.3f;
    private TextItem textCoin_Item;
    private TextItem textExp_Item;
    private TextItem textDiamond_Item;

    /// <summary>
    /// Owns one label's displayed value and its running tween; cacheValue is the value the label
    /// ends up showing, not the mid-tween value.
    /// </summary>
    public class TextItem
    {
        private UIText text;
        private float anmTime;
        public long cacheValue;
        private TweenerCore<long, long, NoOptions> tweenerCore;
        private bool isAnm = false;

        public TextItem(UIText text, float anmTime)
        {
            this.text = text;
            this.anmTime = anmTime;
        }

        public void SetData(long targetValue, bool isPlayAnm = true)
        {
            if (isPlayAnm)
            {
                // With animation, an unchanged target does nothing at all; a changed one starts a
                // tween from the old cached value and records the new target immediately.
                isAnm = targetValue != cacheValue;
                if (isAnm)
                {
                    TextAnm(text, cacheValue, targetValue);
                    cacheValue = targetValue;
                }
            }
            else
            {
                // Without animation a running tween is stopped and the text is set directly.
                if (tweenerCore != null)
                {
                    tweenerCore.Kill();
                }
                text.SetText(targetValue.ToString());
                cacheValue = targetValue;
            }
        }

        /// <summary>
        /// Tweens a local counter from currentValue to targetValue over anmTime and writes it into
        /// the item's own label on each update. For example, from 100 to 400 with 0.3 s, the label
        /// counts up through the longs in between for 0.3 s. The textCpt argument itself is not
        /// read.
        /// </summary>
        public TweenerCore<long, long, NoOptions> TextAnm(Text textCpt, long currentValue, long targetValue)
        {
            long anmValue = currentValue;
            if (tweenerCore != null)
            {
                // Forcing the previous tween to its end keeps two tweens from writing the same
                // label at once.
                tweenerCore.Complete();
            }

            tweenerCore =
                DOTween.To(
                        () => anmValue,
                        (x) => { anmValue = x; },
                        targetValue, anmTime)
                    .SetEase(Ease.Linear)
                    .OnUpdate(() => { text.SetText(anmValue.ToString()); });
            return tweenerCore;
        }
    }

    private TopAssetUI.CacheData copyTargetData;

    void Awake()
    {
        InitFind(transform);
    }

    void InitFind(Transform transform)
    {
        // These child paths must exist under this object; Find returns null otherwise and
        // GetComponent then throws.
        textCoin = transform.Find("Coin/textCoin").GetComponent<UIText>();
        textExp = transform.Find("Exp/textExp").GetComponent<UIText>();
        textDiamond = transform.Find("Diamond/textDiamond").GetComponent<UIText>();
        btnAddCoin = transform.Find("Coin/btnAddCoin").GetComponent<Button>();
        btnAddExp = transform.Find("Exp/btnAddExp").GetComponent<Button>();
        btnAddDiamond = transform.Find("Diamond/btnAddDiamond").GetComponent<Button>();

        textCoin_Item = new TextItem(textCoin, anmTime);
        textExp_Item = new TextItem(textExp, anmTime);
        textDiamond_Item = new TextItem(textDiamond, anmTime);
    }

    // Start is called before the first frame update
    void Start()
    {
        btnAddDiamond.onClick.AddListener(OnClick_btnAddDiamond);
        btnAddExp.onClick.AddListener(OnClick_btnAddExp);
        btnAddCoin.onClick.AddListener(OnClick_btnAddCoin);
    }

    void OnClick_btnAddDiamond()
    {
        // In Release mode each add button only opens the shop; other modes add 10000 diamonds or
        // 100000 exp or coin straight to PlayerData.
        if (GameSettings.Instance.Mode == RuntimeMode.Release)
        {
            AssetManager.Instance.Open<UIShop>();
            return;
        }
        PlayerData.diamond.Add(10000);
    }

    void OnClick_btnAddExp()
    {
        if (GameSettings.Instance.Mode == RuntimeMode.Release)
        {
            AssetManager.Instance.Open<UIShop>();
            return;
        }
        PlayerData.exp.Add(100000);
    }

    void OnClick_btnAddCoin()
    {
        if (GameSettings.Instance.Mode == RuntimeMode.Release)
        {
            AssetManager.Instance.Open<UIShop>();
            return;
        }
        PlayerData.coin.Add(100000);
    }

    private void OnEnable()
    {
        // Snapping first means a freshly shown bar never animates from stale cached values; the
        // listener is added afterwards.
        UpdateShow(false);
        Messenger.AddListener(nameof(UpdateTopAssetUI), UpdateTopAssetUI);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(nameof(UpdateTopAssetUI), UpdateTopAssetUI);
    }

    void UpdateTopAssetUI()
    {
        UpdateShow(true);
    }

    public void UpdateShow(bool isAnm)
    {
        // A new snapshot is taken on each call from the current PlayerData values.
        copyTargetData = new CacheData();
        copyTargetData.coin = PlayerData.coin.value;
        copyTargetData.diamond = PlayerData.diamond.value;
        copyTargetData.exp = PlayerData.exp.value;
        textCoin_Item.SetData(copyTargetData.coin, isAnm);
        textDiamond_Item.SetData(copyTargetData.diamond, isAnm);
        textExp_Item.SetData(copyTargetData.exp, isAnm);
    }
}
