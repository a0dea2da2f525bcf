/*
 * Limits a double to float bounds; BaseRoleData.ClampAll uses it to clamp role attributes.
 */
using UnityEngine;

public static class MathfHelp{
    /// <summary>
    /// Example: value 150, min 0, max 100 returns 100.
    /// </summary>
    public static double Clamp(double value, float min, float max)
    {
        if (value < min)
            value = min;
        else if (value > max)
            value = max;
        return value;
    }
}
