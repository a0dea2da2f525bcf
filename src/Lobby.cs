/// <summary>
/// Lobby-wide names.
/// </summary>
public class Lobby
{
    /// <summary>
    /// What a bag slot holds.
    /// </summary>
    public enum PlayerAssetType
    {
        Equip,
        Item
    }
}
