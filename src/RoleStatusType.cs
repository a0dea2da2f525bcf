/// <summary>
/// Statuses a skill puts on a role; the value is the id in a skill's status[0].
/// </summary>
public enum RoleStatusType
{
    Stuned = 1001,
    CannotUseSkill = 1002,
    SkillImmune = 1003,
    NoHurt = 1004,
    Invincibility = 1005
}
