/*
 * Stats that modifiers can target.
 */
using UnityEngine;

public enum ModStats
{
    None,
    ReloadSpeed,
    Damage,
    Speed,
    AttackRange,
    HitPoints,
    DamageRadius,
    DamageReduce,
    Capacity,
    /// <summary>
    /// Range is obsolete but kept, so the members after it keep their numeric values.
    /// </summary>
    [System.Obsolete]
    Range,
    SpeedReduce,
    Duration,
    EffectDuration,
    EffectStrength,
    DamagePerSecond,
}
