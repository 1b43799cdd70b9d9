/*
 * Plain holders for level tips read from JSON under the key "tips". They are not derived from
 * Config.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class TipsConfig {
    [JsonProperty("tips")]
    public List<TipConfig> tipConfigs;

}

[Serializable]
public class TipConfig {
    public int level;
    public string tip;
}
