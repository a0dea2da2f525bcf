/*
 * Shows floating text toasts that rise and vanish, reusing hidden copies of a template item.
 * OnShow sets up the template once. It then takes the first child if that child is idle, or clones
 * the template if it is busy, fills in the text from args[0], and tweens the item up by moveHeight
 * over move_anmTime before parking it hidden at the front of the children.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 弹出文字提示
/// </summary>
public class UIPrompt : UIBase
{
    [SerializeField]
    float moveHeight = 256;
    [SerializeField, Range(0.1f, 2)]
    float move_anmTime = 1f;

    Transform promptItem;
    Vector3 promptItem_StartLPosition;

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
        Transform textTrans = transform.GetChild(0);

        // Finished toasts are moved to first sibling and hidden, so child 0 is idle whenever any
        // item is; if child 0 is still showing, every item is busy and a new clone is made.
        if (textTrans.gameObject.activeInHierarchy)
        {
            textTrans = Instantiate(promptItem);
            textTrans.SetParent(transform, false);
        }
        textTrans.localPosition = promptItem_StartLPosition;
        // args[0] must be present; it is shown through ToString.
        textTrans.Find("textPrompt").GetComponent<UnityEngine.UI.Text>().text =
            args[0].ToString();
        textTrans.transform.SetAsLastSibling();
        textTrans.gameObject.SetActive(true);

        // With the defaults a toast rises 256 units in 1 s; when it finishes it becomes the first,
        // hidden child, ready for reuse.
        textTrans.DOLocalMove(promptItem_StartLPosition + Vector3.up * moveHeight, move_anmTime).OnComplete(() =>
        {
            textTrans.SetAsFirstSibling();
            textTrans.gameObject.SetActive(false);
        });
    }
}
