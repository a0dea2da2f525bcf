/*
 * Shows each listed object only when GameSettings' current runtime mode equals the mode set on
 * this component, and hides it otherwise; the check runs once, in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 仅在当前运行模式与设置的运行模式一致时显示的对象
/// </summary>
public class RuntimeModeShow : MonoBehaviour
{
    public RuntimeMode runtimeMode;
    public List<GameObject> showObjs = new List<GameObject>();

    private void Awake()
    {
        if (showObjs.Count > 0)
        {
            var show = GameSettings.Instance.Mode == runtimeMode;
            foreach (var item in showObjs)
            {
                item.SetActive(show);
            }
        }
    }

    // Use this for initialization
    private void Start()
    {
    }
}
