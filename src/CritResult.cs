/// <summary>
/// One attack's crit roll: the base attack and, on a crit, the multiplied attack.
/// </summary>
public class CritResult
{
    public bool isCrit;
    public double baseAtk;
    public double critAtk;
}
