/// <summary>
/// What one hit did to its target: dodged or not, crit or not, the damage taken and reflected.
/// attackType is the skill id, 0 for a normal attack.
/// </summary>
public class BeHurtInfo
{
    public bool isDodge;
    public bool isCrit;
    public double lastDamage;
    public double reflectDamage;
    public int attackType;
}
