/*
 * Confirm-before-battle dialog. OnShow stores an Action<bool> from args[0]; the attack button
 * reports true and close and cancel report false, each after closing the window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
/// <summary>
/// 确认/出战
/// </summary>
public class UIPromptAttack : UIBase
{
    UIText textInfo;
    Button btnClose;
    UIButton btnAttack, btnCancel;
    /// <summary>
    /// Kept between shows; an OnShow with no arguments leaves the previous callback.
    /// </summary>
    System.Action<bool> onClickResult;

    private void Awake()
    {
        InitFind(transform);
    }

    public override void OnShow(params object[] args)
    {
        // Unlike the other dialogs, the callback is the first argument and OnShow sets no text.
        if (args != null && args.Length > 0)
        {
            onClickResult = args[0] as System.Action<bool>;
        }
    }

    private void Start()
    {
        // Listeners are added once in Start; the components were already found in Awake.
        UIEventAdd();
    }

    void InitFind(Transform transform)
    {
        textInfo = transform.Find("bg/textInfo").GetComponent<UIText>();
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        btnAttack = transform.Find("bg/btnAttack").GetComponent<UIButton>();
        btnCancel = transform.Find("bg/btnCancel").GetComponent<UIButton>();
    }

    void UIEventAdd()
    {
        btnClose.onClick.AddListener(OnClick_btnClose);
        btnCancel.onClick.AddListener(OnClick_btnCancel);
        btnAttack.onClick.AddListener(OnClick_btnAttack);
    }

    void OnClick_btnClose()
    {
        // In all three handlers the window closes before the callback runs.
        AssetManager.Instance.Close<UIPromptAttack>();
        onClickResult?.Invoke(false);
    }
    void OnClick_btnCancel()
    {
        AssetManager.Instance.Close<UIPromptAttack>();
        onClickResult?.Invoke(false);
    }

    void OnClick_btnAttack()
    {
        AssetManager.Instance.Close<UIPromptAttack>();
        onClickResult?.Invoke(true);
    }


}
