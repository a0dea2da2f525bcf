/// <summary>
/// GameSettings.Mode: 施工期 Editor, 测试期 Debug (logs and test panels), 正式期 Release.
/// </summary>
public enum RuntimeMode
{
    Editor,
    Debug,
    Release
}
