/*
 * Per-type and per-name upgrade price arrays, read from JSON under the key "Upgrades prices".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class UpgradesPricesConfigs {
    [JsonProperty("Upgrades prices")]
    public List<UpgradesPricesConfig> upgradesPricesConfigs;
}

[Serializable]
public class UpgradesPricesConfig {
    public string type;
    public string name;
    public int[] upgradePrices;
}
