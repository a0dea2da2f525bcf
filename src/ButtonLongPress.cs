/*
 * A button that, while held, raises onClickLongPress with true about every notifyEventIntervalTime
 * seconds, and with false once on release, on top of the normal UIButton press handling.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonLongPress : UIButton
{
    [System.Serializable]
    public class ButtonClickedLongPressEvent : UnityEvent<bool> { }

    public ButtonClickedLongPressEvent onClickLongPress = new ButtonClickedLongPressEvent();
    public float notifyEventIntervalTime = 0.2f;

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // Cancelling first stops a new press from stacking a second repeating invoke onto one
        // still running.
        CancelInvoke("IE_NotifyDown");
        InvokeRepeating("IE_NotifyDown", 0.001f, notifyEventIntervalTime);// 第一次调用有一些细微的延迟细节
    }

    void IE_NotifyDown()
    {
        // Stops the repeat once the button is hidden mid-press, so held events stop firing for an
        // inactive object.
        if (!gameObject.activeInHierarchy)
        {
            CancelInvoke("IE_NotifyDown");
            return;
        }
        onClickLongPress.Invoke(true);
        Debug.Log("Down");
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        Debug.Log("Up");
        base.OnPointerUp(eventData);
        CancelInvoke("IE_NotifyDown");
        onClickLongPress.Invoke(false);
    }
}
