using System;
using System.Collections.Generic;

/// <summary>
/// Every upgrade the game knows; UpgradeFactory reads it from the "UpgradesConfig" resource.
/// </summary>
[Serializable]
public class UpgradesConfig
{
    public List<Upgrade> upgrades = new List<Upgrade>();
}
