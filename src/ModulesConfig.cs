/*
 * Lists the module definitions loaded from the "ModulesConfig" resource. Each ModuleConfig gives a
 * module's type, upgrade names, unlock index and hit-point threshold.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModulesConfig : Config<ModulesConfig> {
    public List<ModuleConfig> modules;

    public static void Init() {
        load("ModulesConfig");
    }
}

[Serializable]
public class ModuleConfig {
    public string moduleName;
    public string moduleDescription;
    public ModuleType moduleType;
    public List<string> upgradeList;
    public int unlockIndex;
    public int mainUnitHpThreshold;
}
