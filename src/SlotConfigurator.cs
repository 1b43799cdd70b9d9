/*
 * Turns a module name into a ModuleType and equips or unequips that module, keeping the equip
 * bitmask and the modules holder in step.
 */
using UnityEngine;

public class SlotConfigurator : MonoBehaviour
{
    public void setModule(ModuleWrapper moduleWrapper)
    {
        ModuleType newModuleType;
        // The lowercased name is written back into the wrapper. An unknown name logs an error and
        // returns before any bit or module changes.
        switch (moduleWrapper.moduleName = moduleWrapper.moduleName.ToLower())
        {
            case "player_radar":
                newModuleType = ModuleType.radar;
                break;
            case "player_shield":
                newModuleType = ModuleType.shield;
                break;
            case "player_minigun":
                newModuleType = ModuleType.minigun;
                break;
            case "player_reinforcements":
                newModuleType = ModuleType.reinforcements;
                break;
            default:
                Debug.LogError("module with name " + moduleWrapper.moduleName + " not found");
                return;
        }
        if (moduleWrapper.isSetting)
        {
            // equipIndex is a bit index, so 3 sets the bit worth 8.
            ActiveEquipmentManager.equip((UnlockList)(1 << moduleWrapper.equipIndex));
            Game.ActiveEquipment.modulesHolder.addModule(newModuleType);
        }
        else
        {
            ActiveEquipmentManager.unEquip((UnlockList)(1 << moduleWrapper.equipIndex));
            Game.ActiveEquipment.modulesHolder.removeModule(newModuleType);
            Game.ActiveEquipment.modulesHolder.getModuleByType(newModuleType).disable();
        }
    }
}
