using UnityEngine;

/// <summary>
/// The asset named after T, loaded from Resources on first use.
/// </summary>
public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<T>(typeof(T).Name);
                if (instance == null)
                {
                    Debug.LogWarning("找不到配置资源：" + typeof(T).Name);
                    instance = CreateInstance<T>();
                }
            }
            return instance;
        }
    }
}
