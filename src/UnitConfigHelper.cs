/// <summary>
/// Config helpers that EquipBaseUI and EquipParamsUI import with `using static`; they call none
/// of its members yet.
/// </summary>
public static class UnitConfigHelper
{
}
