using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens screens: loads each view once from GameSettings.PrefabPath, keeps it under a full-screen
/// UI root and shows it in front.
/// </summary>
public class AssetManager : MonoSingleton<AssetManager>
{
    private Transform uiRoot;
    private readonly Dictionary<Type, UIBase> uis = new Dictionary<Type, UIBase>();

    private Transform GetUIRoot()
    {
        if (uiRoot == null)
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = ScriptableSingleton<GameSettings>.Instance.DesignResolution;
            DontDestroyOnLoad(canvas);
            uiRoot = Util.CreateFullscreenUI("UIRoot", canvas.transform).transform;
        }
        return uiRoot;
    }

    /// <summary>
    /// Shows the screen in front and calls its OnShow; an open screen is shown again.
    /// </summary>
    public void Open<T>(params object[] args) where T : UIBase
    {
        T ui = GetUI<T>();
        if (ui == null)
        {
            GameObject prefab = Resources.Load<GameObject>(ScriptableSingleton<GameSettings>.Instance.PrefabPath + typeof(T).Name);
            if (prefab == null)
            {
                Debug.LogError("找不到界面：" + typeof(T).Name);
                return;
            }
            GameObject go = Instantiate(prefab, GetUIRoot(), false);
            go.name = typeof(T).Name;
            ui = go.GetComponent<T>();
            uis[typeof(T)] = ui;
        }
        ui.gameObject.SetActive(true);
        ui.transform.SetAsLastSibling();
        ui.OnShow(args);
    }

    public void Close<T>() where T : UIBase
    {
        T ui = GetUI<T>();
        if (ui != null)
        {
            ui.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The loaded screen, shown or hidden; null before its first Open.
    /// </summary>
    public T GetUI<T>() where T : UIBase
    {
        uis.TryGetValue(typeof(T), out UIBase ui);
        return ui != null ? (T)ui : null;
    }
}
