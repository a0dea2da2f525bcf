/*
 * Shows the battle pickup animations. It listens for coin, experience, diamond, item and equipment
 * messages while enabled. Awake resolves the child objects by path and hides everything except the
 * equipment slot container and its slots. Each currency message restarts its own floating label
 * from a raised start point toward endPoint. Item and equipment messages borrow the first hidden
 * slot, fly it to endPoint, then hide it and put it back where it started.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using LitJson;
using UnityEngine.UI;
using JalleLix;
using JalleLix.UI;

public class KillMonsterAwardAnms : MonoBehaviour
{

    #region 自定义字段
    /// <summary>
    /// 飞行开始位置
    /// </summary>
    public Vector3 beginPoint = new Vector3(0, 333f, 0);
    /// <summary>
    /// 飞行结束位置
    /// </summary>
    public Vector3 endPoint = new Vector3(0f, 0, 0);

    /// <summary>
    /// 动画时间
    /// </summary>
    public float animationTime = 1f;
    /// <summary>
    /// Easing applied to all five animation types.
    /// </summary>
    public Ease easeType = Ease.Linear;
    #endregion


    #region  Transform

    /// <summary>
    /// iconDiamond
    /// 钻石的图标
    /// </summary>
    Transform iconDiamond;

    /// <summary>
    /// iconExp
    /// 经验的图标
    /// </summary>
    Transform iconExp;

    /// <summary>
    /// iconCoin
    /// 金币的图标
    /// </summary>
    Transform iconCoin;

    #endregion
    #region  Text

    /// <summary>
    /// textDiamond
    /// 钻石的数值
    /// </summary>
    private UIText textDiamond;

    /// <summary>
    /// textExp
    /// 经验的数值
    /// </summary>
    private UIText textExp;

    /// <summary>
    /// textCoin
    /// 金币的数值
    /// </summary>
    private UIText textCoin;

    #endregion
    #region Item

    /// <summary>
    /// itemAry_EquipSlot
    /// </summary>
    private ItemAry<EquipSlot> itemAry_EquipSlot;

    #endregion
    #region TextComponent


    #endregion
    #region RectTransform

    /// <summary>
    /// anmDiamond
    /// </summary>
    private RectTransform anmDiamond;

    /// <summary>
    /// anmExp
    /// </summary>
    private RectTransform anmExp;

    /// <summary>
    /// anmCoin
    /// </summary>
    private RectTransform anmCoin;

    /// <summary>
    /// equipSlotParent
    /// </summary>
    private RectTransform equipSlotParent;


    #endregion

    #region Script


    #endregion


    #region Unity回调
    private void Awake()
    {
        iconDiamond = transform.Find("iconDiamond");
        iconExp = transform.Find("iconExp");
        iconCoin = transform.Find("iconCoin");
        anmDiamond = transform.Find("anmDiamond").GetComponent<RectTransform>();
        anmExp = transform.Find("anmExp").GetComponent<RectTransform>();
        anmCoin = transform.Find("anmCoin").GetComponent<RectTransform>();
        equipSlotParent = transform.Find("equipSlotParent").GetComponent<RectTransform>();
        // The value texts are found under the moving anm objects, so they travel with them.
        textDiamond = transform.Find("anmDiamond/textDiamond").GetComponent<UIText>();
        textExp = transform.Find("anmExp/textExp").GetComponent<UIText>();
        textCoin = transform.Find("anmCoin/textCoin").GetComponent<UIText>();

        // The slot array is built over equipSlotParent's children, which act as a fixed set of
        // reusable slots.
        itemAry_EquipSlot = new ItemAry<EquipSlot>(equipSlotParent);

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // The slot container stays active so its slots can be shown one at a time, while the
            // slots themselves are hidden just below.
            if (child != equipSlotParent.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
        itemAry_EquipSlot.SetActiveAll(false);
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        // Subscribing here and removing the same handlers in OnDisable keeps one registration per
        // enable. The generic arguments must match what the senders broadcast.
        Messenger.AddListener<int>(MsgKey.Battle_OnAddCoin, Battle_OnAddCoin);
        Messenger.AddListener<int>(MsgKey.Battle_OnAddExp, Battle_OnAddExp);
        Messenger.AddListener<int>(MsgKey.Battle_OnAddDiamond, Battle_OnAddDiamond);
        Messenger.AddListener<int, int>(MsgKey.Battle_OnAdd_Item, Battle_OnAdd_Item);
        Messenger.AddListener<int>(MsgKey.Battle_OnAdd_Equip, Battle_OnAdd_Equip);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<int>(MsgKey.Battle_OnAddCoin, Battle_OnAddCoin);
        Messenger.RemoveListener<int>(MsgKey.Battle_OnAddExp, Battle_OnAddExp);
        Messenger.RemoveListener<int>(MsgKey.Battle_OnAddDiamond, Battle_OnAddDiamond);
        Messenger.RemoveListener<int, int>(MsgKey.Battle_OnAdd_Item, Battle_OnAdd_Item);
        Messenger.RemoveListener<int>(MsgKey.Battle_OnAdd_Equip, Battle_OnAdd_Equip);
    }


    /// <summary>
    /// The first hidden slot is used. When every slot is busy, the pickup shows no animation.
    /// </summary>
    private void Battle_OnAdd_Item(int itemID, int itemCount)
    {
        foreach (var item in itemAry_EquipSlot.items)
        {
            if (!item.gameObject.activeInHierarchy)
            {
                PlayerData_Item data = new PlayerData_Item() 
                { 
                    itemID = itemID,
                    itemCount = itemCount
                };
                item.UpdateEquipUI(data);
                item.Set_textEquipCount(data.itemCount);
                item.SetActive_textEquipCount(true);

                item.SetActive(true);
                // The start position is cached so the completion callback can return the slot to
                // it, ready for the next pickup.
                var cache_anchoredPosition3D = item.rectTransform.anchoredPosition3D;
                // The slot flies 0.2 seconds longer than animationTime, which is 1.2 seconds by
                // default. It hides itself at the end, which frees it for the next search.
                item.rectTransform.DOAnchorPos(endPoint, animationTime + 0.2f).SetEase(easeType).OnComplete(() =>
                {
                    item.SetActive(false);
                    item.rectTransform.anchoredPosition3D = cache_anchoredPosition3D;
                });
                // Returning after the first hidden slot means each message uses exactly one slot.
                return;
            }
        }
    }

    private void Battle_OnAdd_Equip(int equipID)
    {
        foreach (var item in itemAry_EquipSlot.items)
        {
            if (!item.gameObject.activeInHierarchy)
            {
                PlayerData_Equip data = new PlayerData_Equip()
                { 
                    equipID = equipID,
                    equipCount = 1
                };
                item.UpdateEquipUI(data);
                // Equipment always counts as 1, so the count text is hidden, unlike items.
                item.SetActive_textEquipCount(false);

                item.SetActive(true);
                var cache_anchoredPosition3D = item.rectTransform.anchoredPosition3D;
                item.rectTransform.DOAnchorPos(endPoint, animationTime + 0.2f).SetEase(easeType).OnComplete(() =>
                {
                    item.SetActive(false);
                    item.rectTransform.anchoredPosition3D = cache_anchoredPosition3D;
                });
                return;
            }
        }
    }


    /// <summary>
    /// Holds the running coin tween so a new pickup can finish it first. It is null until the first
    /// coin message.
    /// </summary>
    TweenerCore<Vector3, Vector3, VectorOptions> tweenerCore_anmCoin;
    private void Battle_OnAddCoin(int amount)
    {
        // Completing first runs the old OnComplete, which hides the label. That is why the
        // reposition and SetActive(true) must come after it.
        tweenerCore_anmCoin?.Complete();
        anmCoin.anchoredPosition3D = beginPoint + Vector3.up * 50f;
        anmCoin.gameObject.SetActive(true);
        textCoin.SetText("+" + amount.ToString());
        tweenerCore_anmCoin = anmCoin.DOAnchorPos3D(endPoint, animationTime + 0.2f).SetEase(easeType).OnComplete(() =>
        {
            anmCoin.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Running experience tween, completed before each restart.
    /// </summary>
    TweenerCore<Vector3, Vector3, VectorOptions> tweenerCore_anmExp;
    private void Battle_OnAddExp(int amount)
    {
        tweenerCore_anmExp?.Complete();
        anmExp.anchoredPosition3D = beginPoint;
        anmExp.gameObject.SetActive(true);
        textExp.SetText("+" + amount.ToString());
        // Experience uses the plain animationTime, 1 second by default, while coin uses +0.2 and
        // diamond +0.4.
        tweenerCore_anmExp = anmExp.DOAnchorPos3D(endPoint, animationTime).SetEase(easeType).OnComplete(() =>
        {
            anmExp.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Running diamond tween, completed before each restart.
    /// </summary>
    TweenerCore<Vector3, Vector3, VectorOptions> tweenerCore_anmDiamond;
    private void Battle_OnAddDiamond(int amount)
    {
        tweenerCore_anmDiamond?.Complete();
        anmDiamond.anchoredPosition3D = beginPoint + Vector3.up * 100f;
        anmDiamond.gameObject.SetActive(true);
        textDiamond.SetText("+" + amount.ToString());
        // With the defaults, the diamond label travels from y 433 to 0 in 1.4 seconds, the longest
        // of the three labels.
        tweenerCore_anmDiamond = anmDiamond.DOAnchorPos3D(endPoint, animationTime + 0.4f).SetEase(easeType).OnComplete(() =>
        {
            anmDiamond.gameObject.SetActive(false);
        });
    }
    #endregion


}
