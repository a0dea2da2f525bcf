/*
 * Represents a slot holding one equipment or item icon plus a count label. UpdateEquipUI creates
 * or reuses an EquipBaseUI under the equipPointOffset child and sets the count text from the data.
 * Clicks on the slot itself go through a ButtonLongPress that is found or added on demand.
 * SetIsCanClickEquip decides, through a CanvasGroup on the offset child, whether the icon inside
 * can receive pointer events. InitFind must run first, since the other calls use the transforms
 * and label it looks up.
 */
using UnityEngine;
using JalleLix.UI;
using System;
using DG.Tweening;

public class EquipSlot : ItemBaseUI
{
    private Transform equipPointOffset;
    private UIText textEquipCount;
    private EquipBaseUI equipBaseUI;
    private UIButton uIButton;
    private Action<EquipSlot> onClick_EquipSlot;
    public EquipSlotType equipSlotType { get; private set; }
    internal int equipType { get; private set; }
    private CanvasGroup equipPointOffsetCanvasGroup;
    private ButtonLongPress buttonLongPress;
    /// <summary>
    /// Found or added on first use, so a slot whose prefab lacks the component still gets one.
    /// </summary>
    public ButtonLongPress getButtonLongPress { get
        {
            if (buttonLongPress == null)
            {
                buttonLongPress = transform.GetComponent<ButtonLongPress>();
                if (buttonLongPress == null)
                {
                    buttonLongPress = transform.gameObject.AddComponent<ButtonLongPress>();
                }
            }
            return buttonLongPress;
        } }

    public override void InitFind(Transform transform)
    {
        base.InitFind(transform);
        equipPointOffset = transform.Find("equipPointOffset");
        textEquipCount = transform.Find("textEquipCount").GetComponent<UIText>();
        // This may be null for an empty slot. SetActive_Equip checks for that, and UpdateEquipUI
        // assigns it later.
        equipBaseUI = transform.GetComponentInChildren<EquipBaseUI>();
        // The count label starts hidden, and callers turn it on with SetActive_textEquipCount.
        SetActive_textEquipCount(false);
    }

    public void SetActive_textEquipCount(bool v)
    {
        if (textEquipCount != null)
        {
            textEquipCount.gameObject.SetActive(v);
        }
    }

    private void Set_equipSlotType(EquipSlotType equipSlotType)
    {
        this.equipSlotType = equipSlotType;
    }
    public EquipBaseUI UpdateEquipUI(PlayerData_Equip playerData_Equip, Action<EquipBaseUI> onClickDown = null, Action<EquipBaseUI> onClickUp = null)
    {
        equipBaseUI = EquipBaseUI.CreateEquipBaseUI(playerData_Equip, equipPointOffset, onClickDown, onClickUp);
        // Activated explicitly because a reused instance may have been hidden by SetActive_Equip.
        equipBaseUI.gameObject.SetActive(true);
        textEquipCount.SetText(playerData_Equip.equipCount.ToString());
        return equipBaseUI;
    }


    internal EquipBaseUI UpdateEquipUI(PlayerData_Item item, Action<EquipBaseUI> onClickDown = null, Action<EquipBaseUI> onClickUp = null)
    {
        equipBaseUI = EquipBaseUI.CreateEquipBaseUI(item, equipPointOffset, onClickDown, onClickUp);
        equipBaseUI.gameObject.SetActive(true);
        // Items show itemCount here, where the equipment overload shows equipCount.
        textEquipCount.SetText(item.itemCount.ToString());
        return equipBaseUI;
    }

    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);

    }

    internal void SetActive_Equip(bool v)
    {
        if (equipBaseUI != null)
        {
            equipBaseUI.gameObject.SetActive(v);
        }
    }

    internal void Set_OnClick(Action<EquipSlot> onClick_EquipSlot)
    {
        // Removing old listeners first stops repeated Set_OnClick calls from firing the callback
        // once per call.
        getButtonLongPress.onClick.RemoveAllListeners();
        getButtonLongPress.onClick.AddListener(OnClick_Slot);
        getButtonLongPress.m_Scaler = false;
        this.onClick_EquipSlot = onClick_EquipSlot;
    }

    private void OnClick_Slot()
    {
        onClick_EquipSlot?.Invoke(this);
    }

    internal void SetEquipType(int equipType)
    {
        this.equipType = equipType;
    }

    internal void SetIsCanClickEquip(bool isCanClickEquip)
    {
        // The CanvasGroup is fetched or added once and cached. With blocksRaycasts false, the icon
        // under it takes no pointer events, so EquipBaseUI's press and click handlers do not fire.
        if (equipPointOffsetCanvasGroup == null)
        {
            equipPointOffsetCanvasGroup = equipPointOffset.GetComponent<CanvasGroup>();
            if (equipPointOffsetCanvasGroup == null)
            {
                equipPointOffsetCanvasGroup = equipPointOffset.gameObject.AddComponent<CanvasGroup>();
            }
        }
        equipPointOffsetCanvasGroup.blocksRaycasts = isCanClickEquip;
    }

    internal void Set_textEquipCount(int currentCount)
    {
        textEquipCount.SetText(currentCount.ToString());
    }
    /// <summary>
    /// Lets callers show preformatted text instead of a bare number.
    /// </summary>
    internal void Set_textEquipCount(string currentCount)
    {
        textEquipCount.SetText(currentCount);
    }
    internal void Set_textEquipCount_Color(Color color)
    {
        // The null check lets this run even when the label was not found.
        if (textEquipCount != null)
        {
            textEquipCount.color = color;
        }
    }
}
