/// <summary>
/// Attribute ids in BaseRoleData's index order that the test panel treats apart.
/// </summary>
public enum AttributeType
{
    HP = 0,
    Revive = 13
}
