/*
 * Contract for a module on the main unit, which Init configures from a ModuleConfig and which can
 * be enabled, disabled and refreshed, and which carries a weapon.
 */
using UnityEngine;

public interface IModule
{
    void Init(ModuleConfig moduleConfig);
    bool isModuleUp { get; }
    IWeapon getWeapon();

    ModuleType getModuleType();
    int getUnlockIndex();
    GameObject getGameObject();
    void attachToMainUnit();
    void enable();
    void disable();
    void forceDisable();
    void refresh();
}
