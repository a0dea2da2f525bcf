/*
 * On press, while m_Scaler is on and the button is interactable, it shrinks to 95% of its current
 * scale, and restores that scale on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that shrinks a little while pressed when m_Scaler is on.
/// </summary>
public class UIButton : Button
{
    public bool m_Scaler = true;
    private Vector3 normalScale = Vector3.one;
    private bool isPressed;

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // isPressed limits the shrink to once per press. The scale is recorded here so release
        // restores the exact pre-press scale.
        if (m_Scaler && IsInteractable() && !isPressed)
        {
            isPressed = true;
            normalScale = transform.localScale;
            transform.localScale = normalScale * 0.95f;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (isPressed)
        {
            isPressed = false;
            transform.localScale = normalScale;
        }
    }
}
