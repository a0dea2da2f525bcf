/*
 * Yes/no dialog for an ad offer. OnShow sets the message from args[0] and stores an Action<bool>
 * from args[1]. The close and cancel buttons report false and confirm reports true, each after
 * closing the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 广告提示，查看/取消
/// </summary>
public class UIPromptAD : UIBase
{
    UIText textInfo;
    Button btnClose;
    UIButton btnConfirm, btnCancel;
    /// <summary>
    /// Kept across shows; an OnShow with fewer than two arguments leaves the old text and callback
    /// in place.
    /// </summary>
    System.Action<bool> onClickResult;

    private void Awake()
    {
        // Components are found in Awake so OnShow can fill the text on its first call; listeners
        // are added once in Start.
        InitFind(transform);
    }

    public override void OnShow(params object[] args)
    {
        if (args != null && args.Length > 1)
        {
            textInfo.SetText(args[0].ToString());
            // A second argument that is not an Action<bool> becomes null, so the buttons then only
            // close the window.
            onClickResult = args[1] as System.Action<bool>;
        }
    }

    private void Start()
    {
        UIEventAdd();
    }

    void InitFind(Transform transform)
    {
        textInfo = transform.Find("bg/textInfo").GetComponent<UIText>();
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        btnConfirm = transform.Find("bg/btnConfirm").GetComponent<UIButton>();
        btnCancel = transform.Find("bg/btnCancel").GetComponent<UIButton>();
    }

    void UIEventAdd()
    {
        btnClose.onClick.AddListener(OnClick_btnClose);
        btnCancel.onClick.AddListener(OnClick_btnCancel);
        btnConfirm.onClick.AddListener(OnClick_btnConfirm);
    }

    void OnClick_btnClose()
    {
        // The window is closed before the callback runs.
        AssetManager.Instance.Close<UIPromptAD>();
        onClickResult?.Invoke(false);

    }
    void OnClick_btnCancel()
    {
        AssetManager.Instance.Close<UIPromptAD>();
        onClickResult?.Invoke(false);
    }

    void OnClick_btnConfirm()
    {
        AssetManager.Instance.Close<UIPromptAD>();
        onClickResult?.Invoke(true);
    }

}
