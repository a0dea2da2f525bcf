using UnityEngine.UI;

/// <summary>
/// Text that the scripts set through SetText.
/// </summary>
public class UIText : Text
{
    public void SetText(string text)
    {
        this.text = text;
    }
}
