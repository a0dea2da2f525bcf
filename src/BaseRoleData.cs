using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class BaseRoleData {
    /// <summary>
    /// Crit multipliers are computed in GetCritResult without this constant; it is not read
    /// anywhere in this class.
    /// </summary>
    public const float baseCritDamageRatio = 2f;
    public double HP;
    public double HPMax;
    public double atk;
    public double atkSpeed;
    public double def;
    public double crit;
    public double dodge;
    public double reduceDamage;
    public double addDamage;
    public double suckBlood;
    public double reflect;
    public double hitStun;
    public double hitStunTime;
    public double revive;
    public AttackTime attackTime;

    /// <summary>
    /// Returns the attack interval, in seconds, of the character.
    /// </summary>
    public double attackInterval { get; private set; }

    /// <summary>
    /// Index order is HP, HPMax, atk, atkSpeed, def, crit, dodge, reduceDamage, addDamage,
    /// suckBlood, reflect, hitStun, hitStunTime, revive (0 to 13). This differs from the SetData
    /// array order, which has no HPMax slot.
    /// </summary>
    public double this[int index]
    {
        get
        {
            double result = 0;
            switch (index)
            {
                case 0:
                    result = HP;
                    break;
                case 1:
                    result = HPMax;
                    break;
                case 2:
                    result = atk;
                    break;
                case 3:
                    result = atkSpeed;
                    break;
                case 4:
                    result = def;
                    break;
                case 5:
                    result = crit;
                    break;
                case 6:
                    result = dodge;
                    break;
                case 7:
                    result = reduceDamage;
                    break;
                case 8:
                    result = addDamage;
                    break;
                case 9:
                    result = suckBlood;
                    break;
                case 10:
                    result = reflect;
                    break;
                case 11:
                    result = hitStun;
                    break;
                case 12:
                    result = hitStunTime;
                    break;
                case 13:
                    result = revive;
                    break;
                // Unknown index: a warning is logged and 0 is returned.
                default:
                    Debug.LogWarning("未知角色属性索引==>" + index);
                    break;
            }
            return result;
        }
        set
        {
            switch (index)
            {
                case 0:
                    HP = value;
                    break;
                case 1:
                    HPMax = value;
                    break;
                case 2:
                    atk = value;
                    break;
                case 3:
                    atkSpeed = value;
                    break;
                case 4:
                    def = value;
                    break;
                case 5:
                    crit = value;
                    break;
                case 6:
                    dodge = value;
                    break;
                case 7:
                    reduceDamage = value;
                    break;
                case 8:
                    addDamage = value;
                    break;
                case 9:
                    suckBlood = value;
                    break;
                case 10:
                    reflect = value;
                    break;
                case 11:
                    hitStun = value;
                    break;
                case 12:
                    hitStunTime = value;
                    break;
                case 13:
                    revive = value;
                    break;
                // Unknown index: a warning is logged and the value is dropped.
                default:
                    Debug.LogWarning("未知角色属性索引==>" + index);
                    break;
            }
        }
    }

    /// <summary>
    /// This must match the number of cases in the indexer.
    /// </summary>
    public int paramLength => 14;

    public BaseRoleData() { }
    public BaseRoleData(int[] datas) => SetData(datas);
    public BaseRoleData(double[] datas) => SetData(datas);
    public BaseRoleData(string configData) {
        //"属性：生命值，攻击力，攻击速度，防御力，暴击率，闪避率，减免伤害，增加伤害，吸血，反射，击晕概率，击晕时间，复活"
        if (string.IsNullOrEmpty(configData)) {
            // With no config text, only HP and HPMax are set (to 404). Every other stat keeps its
            // default of 0.
            HP = 404;
            HPMax = 404;
            Debug.LogWarning("没有数据！");
            return;
        }
        string[] strList = configData.Split(',');
        double[] datas = new double[strList.Length];
        for (int i = 0; i < strList.Length; i++) {
            // Fields that do not parse become 0 rather than failing. For example, "100,x,60" gives
            // 100, 0, 60. Fewer than 13 fields makes SetData throw.
            double.TryParse(strList[i], out double temp);
            datas[i] = temp;
        }
        SetData(datas);
    }

    /// <summary>
    /// Ensures that HP does not exceed the maximum HP.
    /// </summary>
    internal void ClampHp() {
        if (HP > HPMax)
            HP = HPMax;
    }

    /// <summary>
    /// Sanitizes the data.
    /// Used within the characters to avoid exceeding attribute limits.
    /// </summary>
    internal void ClampAll() {
        // A configured max of 0 means no upper limit, so Int32.MaxValue is used instead. HPMax is
        // clamped first so that ClampHp compares against the bounded maximum.
        HPMax = MathfHelp.Clamp(HPMax, ConfigManager.Attributes[1].min,
            ConfigManager.Attributes[1].max==0? Int32.MaxValue : ConfigManager.Attributes[1].max);
        ClampHp();
        // Starts at 2 because HP and HPMax were handled above. ConfigManager.Attributes must use
        // the indexer order and hold at least 14 entries.
        for (int i = 2; i < paramLength; i++)
        {
            Configs.Attribute attribute = ConfigManager.Attributes[i];
            this[i] = MathfHelp.Clamp(this[i], attribute.min, attribute.max == 0 ? Int32.MaxValue : attribute.max);
        }  
    }

    /// <summary>
    /// Initializes all base attributes based on the given integer array.
    /// Attribute order: [HP, attack, attack speed, defense, crit chance, dodge chance, damage reduction, damage bonus, lifesteal, reflect, hit stun chance, hit stun time, revive chance]
    /// </summary>
    /// <param name="datas">Array of integer attributes.</param>
    public void SetData(int[] datas) => SetData(datas.Select(item => (double)item).ToArray());

    /// <summary>
    /// Initializes all base attributes based on the given double array.
    /// Attribute order: [HP, attack, attack speed, defense, crit chance, dodge chance, damage reduction, damage bonus, lifesteal, reflect, hit stun chance, hit stun time, revive chance]
    /// </summary>
    public void SetData(double[] datas)
    {
        //"属性：生命值，攻击力，攻击速度，防御力，暴击率，闪避率，减免伤害，增加伤害，吸血，反射，击晕概率，击晕时间，复活"
        HP = datas[0];
        // Both HP and HPMax come from datas[0], so every later array slot sits one lower than its
        // indexer index. The array needs at least 13 entries; extra entries are ignored.
        HPMax = datas[0];
        atk = datas[1];
        atkSpeed = datas[2];
        def = datas[3];
        crit = datas[4];
        dodge = datas[5];
        reduceDamage = datas[6];
        addDamage = datas[7];
        suckBlood = datas[8];
        reflect = datas[9];
        hitStun = datas[10];
        hitStunTime = datas[11];
        revive = datas[12];
    }

    /// <summary>
    /// Resets all attributes to 0.
    /// </summary>
    public void ClearData() {
        HP = 0;
        HPMax = 0;
        atk = 0;
        atkSpeed = 0;
        def = 0;
        crit = 0;
        dodge = 0;
        reduceDamage = 0;
        addDamage = 0;
        suckBlood = 0;
        reflect = 0;
        hitStun = 0;
        hitStunTime = 0;
        revive = 0;
    }

    /// <summary>
    /// Checks for hit stun.
    /// </summary>
    public bool IsHitStun() {
        // hitStun is a percentage, so 25 gives a 0.25 chance.
        float hitChance = (float)hitStun / 100;
        return UnityEngine.Random.value < hitChance;
    }

    /// <summary>
    /// Checks if the dodge success based on chance.
    /// </summary>
    public bool IsDodge() {
        // The chance to dodge is 1 - 1/(1 + dodge/100). Dodge 100 gives 50% and dodge 300 gives
        // 75%, so the chance rises with dodge but never reaches 100%.
        float dodgeChance = 1 / (1 + (float)dodge / 100);
        return !(UnityEngine.Random.value < dodgeChance);
    }

    /// <summary>
    /// Calculates the attack interval, in seconds, based on attack speed.
    /// </summary>
    public float Attack_Interval() {
        // atkSpeed is attacks per minute: 60000 ms / 120 = 500 ms, which is 0.5 s. The result is
        // also cached in attackInterval.
        attackInterval = 60000 / atkSpeed;
        attackInterval /= 1000;
        return (float)attackInterval;
    }

    /// <summary>
    /// Computes the result of a critical hit.
    /// </summary>
    public CritResult GetCritResult(double damageX = 0) {
        CritResult critResult = new CritResult();
        // crit is a percentage compared against a roll from 0 to 100.
        float comp = UnityEngine.Random.value * 100;
        critResult.isCrit = comp < crit;
        // Passing damageX <= 0 falls back to atk.
        critResult.baseAtk = damageX > 0 ? damageX : atk;
        if (critResult.isCrit) {
            // Crit up to 100 gives the floor multiplier of 2. Each point above 100 adds 0.01, so
            // crit 150 gives 2.5x. When there is no crit, critAtk stays at its default.
            double tempComp = 2 + (crit - 100) / 100;
            if (tempComp < 2) tempComp = 2;
            critResult.critAtk = critResult.baseAtk * tempComp;
        }
        return critResult;
    }

    /// <summary>
    /// Calculates the actual damage after defense.
    /// </summary>
    public double Def_Damage(double attack) => attack / (1 + def / 100);

    /// <summary>
    /// Calculates the actual damage done, subtracting reduction.
    /// </summary>
    public double Get_LastDamage(double damage, double damageOther = 0) {
        double lastDamage = damage + damageOther - reduceDamage;
        // Every hit deals at least 1, even when the reduction exceeds the incoming damage.
        if (lastDamage < 1) lastDamage = 1;
        return lastDamage;
    }

    /// <summary>
    /// Calculates the lifesteal value for HP from attack.
    /// </summary>
    public double Get_suckBloodValue(double lastDamage, double suckBloodRatio, double suckBloodOtherValue = 0) => 
        lastDamage * suckBloodRatio / 100 + suckBloodOtherValue;

    /// <summary>
    /// Calculates the reflect value back to the attacker.
    /// </summary>
    public double Get_ReflectValue(double lastDamage) => 
        lastDamage * (reflect * 0.01f);
}
