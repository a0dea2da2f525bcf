public static class UnitConfigHelper {}
