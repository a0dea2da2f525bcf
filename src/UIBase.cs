using UnityEngine;

/// <summary>
/// Base of every screen opened through AssetManager.
/// </summary>
public class UIBase : MonoBehaviour
{
    /// <summary>
    /// Called by AssetManager.Open on each open, with Open's arguments.
    /// </summary>
    public virtual void OnShow(params object[] args)
    {

    }
}
