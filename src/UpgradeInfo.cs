using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Saved upgrades of one player controller, stored in GameData under "upgraedes".
/// </summary>
[Serializable]
public class UpgradeInfo
{
    [JsonProperty("controllerName")]
    public string controllerName;

    /// <summary>
    /// upgradeNameIds in the order they were added; an id appears once per stacked copy.
    /// </summary>
    [JsonProperty("upgradeNameIds")]
    public List<string> upgradeNameIds = new List<string>();
}
