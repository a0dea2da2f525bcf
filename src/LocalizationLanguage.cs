/// <summary>
/// GameSettings.DefaultLanguage: which text of a Desc row is shown.
/// </summary>
public enum LocalizationLanguage
{
    ChineseSimplified,
    English
}
