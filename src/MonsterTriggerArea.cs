/*
 * Reports the pointer entering and leaving this object to onEnterArea as true and false.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
public class MonsterTriggerArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Action<bool> onEnterArea;

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnterArea?.Invoke(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        onEnterArea?.Invoke(false);
    }
}
