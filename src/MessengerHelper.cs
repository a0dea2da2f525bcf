using UnityEngine;

/// <summary>
/// 处理 Messenger 事件的 Behaviour，保证重新载入不会发生错误
/// 一般在场景首物体上添加
/// </summary>
public sealed class MessengerHelper : MonoBehaviour
{
    private void Awake()
    {
        // 不销毁
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The object survives scene loads, so Cleanup runs when it is disabled or destroyed, not on
    /// each scene change.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public void OnDisable()
    {
        // 清除
        Messenger.Cleanup();
    } 
}
