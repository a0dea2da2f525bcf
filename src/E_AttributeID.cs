/// <summary>
/// Attribute ids in BaseRoleData's index order, as the battle attribute view names them.
/// </summary>
public enum E_AttributeID
{
    胜率,
    生命,
    攻击力,
    物理防御,
    魔法防御,
    暴击概率,
    暴击效果,
    急速,
    精准,
    真实伤害,
    魔法增幅,
    生命恢复 = 12,
    免伤
}
