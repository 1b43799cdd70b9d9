/*
 * Contract for an aircraft: set up from a config, moved along a spline with an offset and a
 * current time, armed and disarmed, upgraded, damaged and destroyed in several ways. Destroyed is
 * a settable callback that receives the aircraft itself.
 */
using System;
using UnityEngine;

public interface IAircraft
{
    AircraftType getAircraftType { get; }
    BaseAircraft getBaseAircraft { get; }
    /// <summary>
    /// The spline, the depth z and the start time are optional and default to null, zero and 0.0.
    /// </summary>
    void InitializeAircraft(AircraftConfig configParam, SplineInterpolator splineParam = null, int z = 0, float currentTimeParam = 0.0f);
    Transform getTransform { get; }
    GameObject getGameObject { get; }
    Action<IAircraft> Destroyed { get; set; }
    SplineInterpolator spline { get; set; }
    jsonVector2 offset { get; set; }
    Vector2 realPos { get; set; }
    float movementSpeed { get; }
    float baseMovementSpeed { get; }
    BaseWeapon currentWeapon { get; }
    float currentTime { get; set; }
    UpgradeController upgradeController { get; }
    void UpdateBaseMoveSpeed(float ms);
    void Rearm();
    void Disarm();
    AircraftGroup group { get; set; }
    void Move();
    void DestroyWithAnimation();
    void DestroyInstant();
    void Destr();
    void DestrWithCleanRockets();
    void ReceiveDamage(IWeapon sourceWeapon, object source, float damage);
}
