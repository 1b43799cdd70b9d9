/*
 * Weapon contract, with stats read through getters, a cooldown advanced by Update with the tick
 * time, and Fire aimed from a 3D point at a 2D point. Save and Load handle persistence, and Clean
 * removes deployed objects registered through addForClean.
 */
using UnityEngine;

public interface IWeapon
{
    WeaponConfig getConfig { get; }
    GameObject owner { get; }
    string statisticsGroup { get; }
    string icon { get; }
    string explosionParticle { get; }
    ModStats targetStat { get; }

    bool isUnlocked();
    string getName();
    int getAmmo();
    int getUnlockIndex();
    int getUnlockLevel();
    /// <summary>
    /// Distance is optional and defaults to zero.
    /// </summary>
    float getDamage(float distance = 0);
    float getDamageRadius();
    float getAttackRange();
    float getCooldown();
    float getProjectileSpeed();
    float getDuration();
    float getEffectDuration();
    float getEffectStrength();
    float getDamagePerSecond();
    string getParticlesOnEffect();    
    WeaponType getWeaponType();
    UpgradeController getUpgradeController();
    float getCooldown01();
    float getMaxCooldown();
    bool isAvailable();
    void Update(float tickTime);
    /// <summary>
    /// The target is optional and defaults to null, so a shot can aim at a point alone.
    /// </summary>
    void Fire(Vector3 from, Vector2 to, IDamageReceiver target = null);
    void Clean();
    void Save();
    void Load();
    void resetCooldown();
    float getR1();
    float getR2();
    float getR3();
    void addForClean(GameObject deployedCloud);
    /// <summary>
    /// maxCooldown defaults to zero when it is not passed.
    /// </summary>
    void loadInifinityAmmo(float maxCooldown = 0);
    void unloadInifinityAmmo();
}
