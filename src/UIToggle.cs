/*
 * Toggle that restyles itself after each click: the target image shows only while off, and a child
 * UIText reads "开" when on and "关" when off. Styling runs after base.OnPointerClick, so it reads
 * the new isOn value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIToggle : Toggle
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        this.UpdateStateStyle();
    }
    internal void UpdateStateStyle()
    {
        var targetImage = targetGraphic as Image;
        if (targetImage != null)
        {
            targetImage.enabled = (!isOn);
        }

        var text = GetComponentInChildren<UIText>();
        if (text != null)
        {
            text.SetText(isOn ? "开" : "关");
        }
    }
}
