public enum EquipSlotType {}
