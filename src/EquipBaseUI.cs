/*
 * Displays one equipment or item icon inside a slot, with its frame, quality badge and star row,
 * and forwards pointer presses to callbacks. The static CreateEquipBaseUI overloads either reuse
 * an EquipBaseUI already under the slot parent or instantiate the prefab from Resources. Both then
 * call InitFind before SetEquipData, because the data setters write to the image references that
 * InitFind fills. Equipment data drives icon, frame, quality badge and stars, while item data sets
 * only icon and frame and hides the badge and stars. A press shrinks the icon and calls
 * onClickDown, a release scales it back to the cached start scale, and a click plays a sound and
 * calls onClickUp.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System;
using UnityEngine.EventSystems;
using DG.Tweening;
using JalleLix.UI;
using static UnitConfigHelper;
using static Lobby;

public class EquipBaseUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public PlayerAssetType assetType { get; private set; }
    private Transform stars;
    private Image imgEquipIcon;
    private Image imgEquipQuality;
    private Image imgFrame;

    [SerializeField] private Dictionary<int, Color> equipQualityColor = new Dictionary<int, Color>();
    /// <summary>
    /// Maps an equipment quality number to a sprite name through UIHeroSelect's shared table. A
    /// quality with no entry makes the indexer in UpdateQualityStyle throw.
    /// </summary>
    private static Dictionary<int, string> dicQualityAndSpriteName => UIHeroSelect.dicQualityAndSpriteName;
    public PlayerData_Item playerItemData { get; private set; }
    public PlayerData_Equip playerEquipData { get; private set; }
    /// <summary>
    /// One entry per star child under the stars transform.
    /// </summary>
    private ItemAry<ItemBaseUI> itemAry_Star;
    public EquipSlotType equipSlotType { get; private set; }
    private Vector3 startLocalPosition;
    /// <summary>
    /// The icon returns to this scale on pointer up. It is captured in Start or by CacheLocalPoint,
    /// so if the scale changes afterwards, CacheLocalPoint must be called again.
    /// </summary>
    private Vector3 startLocalScale;
    private Action<EquipBaseUI> onClickDown;
    private Action<EquipBaseUI> onClickUp;

    public void InitFind()
    {
        stars = transform.Find("stars");
        imgEquipIcon = transform.Find("equipMask/imgEquipIcon").GetComponent<Image>();
        imgEquipQuality = transform.Find("imgEquipQuality").GetComponent<Image>();
        imgFrame = GetComponent<Image>();
        // Every star starts hidden here, and each SetEquipData call then shows only the ones its
        // data needs.
        itemAry_Star = new ItemAry<ItemBaseUI>(stars);
        itemAry_Star.SetActiveAll(false);
    }

    private void Start()
    {
        CacheLocalPoint();
    }

    /// <summary>
    /// 装备UI缓存初始位置
    /// </summary>
    public void CacheLocalPoint()
    {
        // Call this again after the layout moves or rescales this object, otherwise pointer up
        // animates back to the old scale.
        startLocalPosition = transform.localPosition;
        startLocalScale = transform.localScale;
    }

    public static EquipBaseUI CreateEquipBaseUI(PlayerData_Equip playerEquipData, Transform equipSlotPointParent
        , Action<EquipBaseUI> onClickDown = null, Action<EquipBaseUI> onClickUp = null)
    {
        // On the reuse path, any existing child counts. The first EquipBaseUI found, inactive ones
        // included, is rebound to the new data and callbacks instead of creating a second icon.
        if (equipSlotPointParent.transform.childCount > 0)
        {
            EquipBaseUI resetEquipBaseUI = equipSlotPointParent.transform.GetComponentInChildren<EquipBaseUI>(true);
            resetEquipBaseUI.InitFind();
            resetEquipBaseUI.SetEquipData(playerEquipData);
            resetEquipBaseUI.onClickDown = onClickDown;
            resetEquipBaseUI.onClickUp = onClickUp;
            resetEquipBaseUI.assetType = PlayerAssetType.Equip;
            return resetEquipBaseUI;
        }

        // This is reached only when the parent has no children. If the prefab fails to load, null
        // is returned, and callers that use the result directly, such as EquipSlot.UpdateEquipUI,
        // depend on the prefab existing.
        EquipBaseUI equipBaseUIPrefab = Resources.Load<EquipBaseUI>("ui/Equip/equipBaseUI");
        if (equipBaseUIPrefab == null)
        {
            Debug.LogError("没加载到装备UI Preafb");
            return null;
        }
        EquipBaseUI equipBaseUI = Instantiate(equipBaseUIPrefab);
        // Passing false keeps the prefab's local position, rotation and scale relative to the slot
        // parent rather than its world placement.
        equipBaseUI.transform.SetParent(equipSlotPointParent, false);
        equipBaseUI.InitFind();
        equipBaseUI.SetEquipData(playerEquipData);
        equipBaseUI.onClickDown = onClickDown;
        equipBaseUI.onClickUp = onClickUp;
        // Records that this instance is bound to equipment data; the item overload sets Item
        // instead.
        equipBaseUI.assetType = PlayerAssetType.Equip;
        return equipBaseUI;
    }

    internal static EquipBaseUI CreateEquipBaseUI(PlayerData_Item item, Transform equipSlotPointParent
        , Action<EquipBaseUI> onClickDown = null, Action<EquipBaseUI> onClickUp = null)
    {
        // Same reuse-or-create flow as the equipment overload; only the data setter and the asset
        // type differ.
        if (equipSlotPointParent.transform.childCount > 0)
        {
            EquipBaseUI resetEquipBaseUI = equipSlotPointParent.transform.GetComponentInChildren<EquipBaseUI>(true);
            resetEquipBaseUI.InitFind();
            resetEquipBaseUI.SetEquipData(item);
            resetEquipBaseUI.onClickDown = onClickDown;
            resetEquipBaseUI.onClickUp = onClickUp;
            resetEquipBaseUI.assetType = PlayerAssetType.Item;
            return resetEquipBaseUI;
        }

        EquipBaseUI equipBaseUIPrefab = Resources.Load<EquipBaseUI>("ui/Equip/equipBaseUI");
        if (equipBaseUIPrefab == null)
        {
            Debug.LogError("没加载到装备UI Preafb");
            return null;
        }
        EquipBaseUI equipBaseUI = Instantiate(equipBaseUIPrefab);
        equipBaseUI.transform.SetParent(equipSlotPointParent, false);
        equipBaseUI.InitFind();
        equipBaseUI.SetEquipData(item);
        equipBaseUI.onClickDown = onClickDown;
        equipBaseUI.onClickUp = onClickUp;
        equipBaseUI.assetType = PlayerAssetType.Item;
        return equipBaseUI;
    }

    private void SetEquipData(PlayerData_Item item)
    {
        playerItemData = item;
        var sprite = item.GetIconSprite();
        imgEquipIcon.sprite = sprite;
        imgFrame.sprite = item.GetEquipFrameSprite();
        // Items have no stars or quality badge, so both are hidden. This matters when a reused
        // instance was showing equipment before.
        itemAry_Star.SetActiveAll(false);
        imgEquipQuality.gameObject.SetActive(false);
    }

    private void SetEquipData(PlayerData_Equip playerEquipData)
    {
        this.playerEquipData = playerEquipData;
        SetEquipIcon();
        UpdateFrame();
        UpdateQualityStyle();
        UpdateStarCount();
    }

    private void UpdateStarCount()
    {
        // A starLv of 3 turns on the first three star children. Zero or negative leaves all of
        // them hidden after the reset.
        var starCount = playerEquipData.starLv;
        itemAry_Star.SetActiveAll(false);
        if (starCount <= 0)
        {
            return;
        }
        for (int i = 0; i < starCount; i++)
        {
            itemAry_Star.items[i].SetActive(true);
        }
    }

    private void UpdateQualityStyle()
    {
        // The config's quality picks a sprite name, which is fetched from the map-and-hero atlas.
        // SetNativeSize then resizes the badge to that sprite's pixel size.
        var targetSpriteName = dicQualityAndSpriteName[playerEquipData.GetConfig().quality];
        var sprite = GameSettings.Instance.SA_MapAndHero.GetSprite(targetSpriteName);
        imgEquipQuality.sprite = sprite;
        imgEquipQuality.SetNativeSize();
        imgEquipQuality.gameObject.SetActive(true);
    }

    private void SetEquipIcon()
    {
        // Icon sprites are named after the config's equipId. For example, equipId 2003 looks up
        // the sprite named "2003" in the equipment atlas.
        var sprite = GameSettings.Instance.SA_Equip.GetSprite(playerEquipData.GetConfig().equipId.ToString());
        imgEquipIcon.sprite = sprite;
    }

    private void UpdateFrame()
    {
        imgFrame.sprite = playerEquipData.GetEquipFrameSprite();
    }

    /// <summary>
    /// 按下缩小
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Shrinks to 96 percent of unit scale over 0.15 s, not 96 percent of the current scale.
        // onClickDown fires on every press.
        transform.DOScale(Vector3.one * 0.96f, 0.15f);
        onClickDown?.Invoke(this);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        // Tweens back to startLocalScale, so a stale cached scale shows up here.
        transform.DOScale(startLocalScale, 0.15f);
    }

    /// <summary>
    /// 点击
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Unity raises the click only when press and release both land on this object, so
        // onClickUp acts as a tap callback.
        MonoSingleton<SoundManager>.Instance.PlaySound(AudioPaths.btn_);
        onClickUp?.Invoke(this);
    }

    /// <summary>
    /// 升星动画
    /// </summary>
    internal void LastStarScaleAnm()
    {
        // Walks the stars from last to first and animates only the highest active one. It grows to
        // three times its size over 0.5 s, then shrinks back to unit scale over 0.3 s.
        for (int i = itemAry_Star.items.Count - 1; i >= 0; i--)
        {
            ItemBaseUI item = itemAry_Star.items[i];
            if (item.gameObject.activeInHierarchy)
            {
                item.transform.DOScale(Vector3.one * 3, 0.5f).OnComplete(
                    () =>
                    {
                        item.transform.DOScale(Vector3.one, 0.3f);
                    });
                break;
            }
        }
    }
}
