/*
 * Module kinds, where shield is zero and the default, and None comes last.
 */
using UnityEngine;

public enum ModuleType
{
    shield,
    minigun,
    radar,
    reinforcements,
    RocketTower,
    Stealth,
    None
}
