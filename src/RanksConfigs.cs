/*
 * Holds rank entries, each a name, a star count and a coins gain, loaded from the "RanksConfig"
 * resource.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RanksConfig : Config<RanksConfig> {
    public List<RankConfig> ranks;

    public static void Init() {
        load("RanksConfig");
    }
}
	
[Serializable]
public class RankConfig {
	public string name;
	public int stars;
	public int coinsGain;
}
