/*
 * Delegate signatures for callbacks, from parameterless requests to level results, wave changes,
 * aircraft and game object events, and projectile hits with their targets.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void RequestDelegate();
/// <summary>
/// The generic form passes one payload of a type the caller chooses.
/// </summary>
public delegate void RequestDelegate<TData>(TData data);

public delegate void IntDelegate(int value);

public delegate void LevelDelegate(ILevel level, List<IQuestObjective> questResults, RewardLevelData rewardLevelData);
public delegate void NewWaveDelegate(LevelWave newWave, int index, int reward);
public delegate void GameObjectDelegate(GameObject go);
public delegate void AircraftDelegate(IAircraft aircraft);
public delegate void ProjectileDelegate(Projectile projectile, List<IDamageReceiver> targets);

public delegate void OnEndCallback();
