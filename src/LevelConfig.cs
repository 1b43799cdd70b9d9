/*
 * Describes one level as it is read from JSON: its type, waves, rewards, story plots, backgrounds
 * and map position. A few [JsonIgnore] properties derive values from those fields. LevelWave gives
 * the enemy count and enemy ids of one wave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class LevelConfig {
    public string name = "Level";
    public LevelType levelType;
    public int duration = -1;
    public List<LevelWave> waves;
    public int coins;
    public int upgradePoints;
    public string bossPlane = string.Empty;
    public string superPlane = string.Empty;

    public List<string> taskList;
    public List<string> backgrounds;
    public Plot preStory;
    public Plot midStory;
    public Plot postStory;
    public jsonVector2 levelPosition;

    public List<WeaponAmmo> restockAmmo;

    [JsonIgnore]
    public int totalEnemies {
        get {
            if (waves == null || waves.Count == 0) {
                return 1;
            }
            return waves.Sum(x => x.count);
        }
    }
    [JsonIgnore]
    public string AidCraft {
        get { return "aid-jet!z"; }
    }

    [JsonIgnore]
    public int number {
        get {
            int result;
            if (int.TryParse(name, out result)) {
                return result;
            }
            return -1;
        }
    }
}

[Serializable]
public class LevelWave {
    public int count;
    public List<string> enemies;
    public bool isGroup;
    public jsonVector2[] offsets;
    public string groupTrajectory;
}
