/*
 * Helpers for building UI objects that stretch over their parent and for formatting display text.
 */
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Creates a UI game object that will stretch the whole screen.
    /// </summary>
    public static GameObject CreateFullscreenUI(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("UI");
        if (parent)
        {
            go.transform.SetParent(parent, false);
        }
        var rect = go.AddComponent<RectTransform>();
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        return go;
    }

    public static string StringFormat(string txt, params object[] args)
    {
        // Both the two-character sequence backslash-n and every '@' become newlines, so text
        // cannot show a literal '@'.
        txt = txt.Replace(@"\n", System.Environment.NewLine);
        txt = txt.Replace("@", System.Environment.NewLine);

        // Without args string.Format is skipped, so braces such as {0} stay as written.
        if (args != null && args.Length > 0)
            return string.Format(txt, args);
        else
            return txt;
    }
}
