/*
 * Moves a child indicator with the pointer during a drag and reports whether the drop landed on an
 * object tagged Monster. OnBeginDrag shows the indicator at the origin and works out the
 * screen-to-canvas scale, and OnDrag adds each scaled pointer delta. OnEndDrag hides the
 * indicator, or, over a Monster, leaves it shown and passes the target to onDragToMonster.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleDragHero : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform dragPkStyle;

    /// <summary>
    /// Set only when a drag began with the indicator hidden; while it is false, OnDrag and
    /// OnEndDrag do nothing.
    /// </summary>
    internal bool isStartDrag { get; private set; }
    /// <summary>
    /// true：开始拖动，false：结束拖动
    /// </summary>
    public Action<bool> onDragStartOrEnd;
    public Action<GameObject> onDragToMonster;
    public Action<byte> onDragState;

    Vector2 v2CanvasSize;
    Vector3 beginDrag_mousePosition;
    /// <summary>
    /// Canvas units per screen pixel on each axis, e.g. a 1080-wide canvas on a 540-pixel-wide
    /// camera gives 2, so a 10-pixel delta moves the indicator 20 units.
    /// </summary>
    Vector2 v2Rate;
    private void Awake()
    {
        dragPkStyle = transform.Find("dragPkStyle").GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // An indicator left visible, as after a drop on a monster, turns every later drag into a
        // no-op until something hides it.
        if (!dragPkStyle.gameObject.activeInHierarchy)
        {
            if (GetComponentInParent<Canvas>())
            {
                v2CanvasSize = GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta;
            }
            beginDrag_mousePosition = Input.mousePosition;
            v2Rate.x = v2CanvasSize.x / Camera.main.pixelWidth;
            v2Rate.y = v2CanvasSize.y / Camera.main.pixelHeight;

            dragPkStyle.anchoredPosition = Vector2.zero;
            dragPkStyle.gameObject.SetActive(true);
            isStartDrag = true;
            onDragStartOrEnd?.Invoke(true);
        }
        else
        {
            isStartDrag = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isStartDrag)
        {
            Vector2 mOffset = eventData.delta;
            mOffset.x *= v2Rate.x;
            mOffset.y *= v2Rate.y;
            dragPkStyle.anchoredPosition += mOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isStartDrag)
        {
            GameObject target = eventData.hovered.FirstOrDefault((item) =>
            {
                return item.CompareTag("Monster");
            });
            if (target == null)
            {
                dragPkStyle.gameObject.SetActive(false);
            }

            if (target != null)
            {
                onDragToMonster?.Invoke(target);
            }
            isStartDrag = false;
            onDragStartOrEnd?.Invoke(false);
        }

    }
}
