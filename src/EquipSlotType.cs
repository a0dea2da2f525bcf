/// <summary>
/// The kind of an equipment slot, held by EquipSlot and EquipBaseUI; none of its values is read
/// yet.
/// </summary>
public enum EquipSlotType
{
}
