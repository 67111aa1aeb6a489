/*
 * Serializable combat tuning: tick interval, per-tick power multiplier and mass-effect constant.
 */
using UnityEngine;

[System.Serializable]
public class CYECombatSettings {
    public float CombatTickInterval = 0.1f;
    public float CombatTickPowerMultiplier = 0.2f;
    public float MassEffectConst = 0.5f;
}
