/*
 * Keeps the array of all LevelConfig entries, loaded from the "LevelsConfig" resource by Init
 * through the shared Config loader.
 */
using System.Linq;
using UnityEngine;

public class LevelsConfig : Config<LevelsConfig> {
    public LevelConfig[] levels;

    public static void Init() {
        load("LevelsConfig");
    }

    private void printTaskList() {
        foreach (var level in instance.levels) {
            if (level.taskList == null) {
                continue;
            }
            for (var i = 0; i < level.taskList.Count; i++) {
                if (!level.taskList[i].Contains("stability")) {
                    continue;
                }
                Debug.Log(level.name + " " + level.taskList[i]);
            }
        }
    }
}
