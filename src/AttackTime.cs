using UnityEngine;

/// <summary>
/// Controls the attack cooldown logic for charactersヾ(*'︶'*)ﾉ
/// </summary>
public class AttackTime {
    //Does character continue attack?
    public bool atkStart { get; set; }
    //Can next attack happen?
    public bool isCanAtk { get; private set; } = true;
    //Current attack interval
    public float atkIntervalTime = 0;
    /// <summary>
    /// Attack cooldown progress
    /// </summary>
    public float atkCD = 0f;

    /// <summary>
    /// Updates the time base that is used to determine if the character can launch their next attack ヾ(*'︶'*)ﾉ
    /// </summary>
    public bool UpdateAtkCD(float deltaTime) {
        // Once the attack is ready, this keeps returning true without counting down until Reset is
        // called.
        if (isCanAtk) return isCanAtk;
        atkCD -= deltaTime;
        // Time that overshoots below zero is discarded; the next cooldown restarts from the full
        // atkIntervalTime.
        if (atkCD <= 0) {
            isCanAtk = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// atkIntervalTime should be set before this call, otherwise the cooldown starts at its stale
    /// value.
    /// </summary>
    internal void Reset() {
        isCanAtk = false;
        atkStart = false;
        atkCD = atkIntervalTime;
    }
}
