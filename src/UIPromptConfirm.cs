/*
 * Shows notices that pop in with a scale tween and stay until their confirm button is pressed.
 * Like UIPrompt, it reuses child 0 when that child is idle and otherwise clones the hidden
 * template. Each show rewires the item's button so that a press runs the callback from args[1],
 * then hides the item at the front of the children for reuse.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
/// <summary>
/// 弹出提示消息
/// </summary>
public class UIPromptConfirm : UIBase
{
    Transform promptItem;
    Vector3 promptItem_StartLPosition;
    System.Action onClickConfirm;

    // Start is called before the first frame update
    void Start()
    {

    }

    public override void OnShow(params object[] args)
    {
        if (promptItem == null)
        {
            promptItem = transform.Find("promptItem");
            promptItem_StartLPosition = promptItem.localPosition;
            promptItem.gameObject.SetActive(false);
        }
        // Dismissed notices are moved to first sibling and hidden, so an active child 0 means no
        // item is free and a clone is made.
        Transform textTrans = transform.GetChild(0);

        if (textTrans.gameObject.activeInHierarchy)
        {
            textTrans = Instantiate(promptItem);
            textTrans.SetParent(transform, false);
        }
        textTrans.localPosition = promptItem_StartLPosition;
        textTrans.Find("textPrompt").GetComponent<UIText>().SetText(args[0].ToString());
        textTrans.transform.SetAsLastSibling();
        // Starts at zero scale and grows to full size in 0.3 s.
        textTrans.localScale = Vector3.zero;
        textTrans.DOScale(Vector3.one, 0.3f);
        textTrans.gameObject.SetActive(true);

        //设置点击
        var btn = textTrans.Find("btnConfirm").GetComponent<UIButton>();
        // The reused item's old listener is cleared so one press runs only this show's handler.
        btn.onClick.RemoveAllListeners();
        // Set below from this show's arguments, so each notice fires the callback it was shown
        // with.
        System.Action onConfirm = null;
        btn.onClick.AddListener(() =>
        {
            onConfirm?.Invoke();

            textTrans.SetAsFirstSibling();
            textTrans.gameObject.SetActive(false);
        });
        // Reset on each show; without a second argument, or when it isn't an Action, the button
        // only dismisses the notice.
        onClickConfirm = null;
        if (args != null && args.Length >= 2)
        {
            onClickConfirm = args[1] as System.Action;
        }
        onConfirm = onClickConfirm;
    }

}
