/*
 * Looks up battle skill icon sprites by name or numeric id in the settings' sprite atlas, and
 * returns the sprite named "915" when no name matches.
 */
using UnityEngine;

internal class Skill_IconHelp
{
    public static Sprite GetSprite(int iconID)
    {
        return GetSprite(iconID.ToString());
    }

    public static Sprite GetSprite(string iconName)
    {
        var sprite = GameSettings.Instance.SA_BattleSkill_Icons.GetSprite(iconName);
        if (sprite == null)
        {
            return GameSettings.Instance.SA_BattleSkill_Icons.GetSprite("915");
        }
        return sprite;
    }
}
