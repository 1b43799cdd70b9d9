/*
 * Level contract with spawn and kill counters, start and win flags, state, config, restart, clear
 * and updates by elapsed time.
 */
using UnityEngine;

public interface ILevel
{
    int totalEnemiesSpawned { get; }
    int totalEnemiesEliminated { get; }
    bool isLevelStarted { get; }
    bool isWon { get; set; }
    void restart();
    void clear();
    LevelState state();
    LevelConfig getConfig();
    void Update(float deltaTime);
}
