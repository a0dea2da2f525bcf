/// <summary>
/// Battle speeds in the speed panel's order: x1, x2, x3, x4.
/// </summary>
public enum Battle_OnClickSpeed
{
    NormalSpeed
}
