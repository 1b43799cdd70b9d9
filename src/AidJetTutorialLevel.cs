/*
 * Holds the bookkeeping for a tutorial level: a level config taken from the shared levels list, a
 * list of spawned enemy aircraft and counters of spawned and eliminated enemies. restart calls
 * clear first and then sets the state to SpawnFirstJet.
 */
using System.Collections.Generic;
using UnityEngine;

public class AidJetTutorialLevel : ILevel
{
    public int totalEnemiesSpawned { get; private set; }

    public int totalEnemiesEliminated { get; private set; }

    private List<IAircraft> _enemies;

    /// <summary>
    /// User can control jo-stick till that moment
    /// </summary>
    public bool isLevelStarted { get; private set; }

    private Transform _targetTransform;

    public bool isWon { get; set; }

    private LevelConfig _tutorialConfig;

    private aidJetTutorialLevelStates _currentState;

    private bool _firstAircraftEliminated;

    public AidJetTutorialLevel()
    {
        _currentState = aidJetTutorialLevelStates.None;
        _tutorialConfig = new LevelConfig();
        // The level uses the entry at index 2 of the shared levels list, and getConfig returns
        // that entry.
        _tutorialConfig = Config<LevelsConfig>.instance.levels[2];
    }

    public void restart()
    {
        clear();
        // The state is set only after clear, because clear resets the enemies and counters but not
        // the state.
        _currentState = aidJetTutorialLevelStates.SpawnFirstJet;
    }

    public void clear()
    {
        // The null check covers a clear that runs before any list exists; each enemy gets Destr()
        // before its game object is destroyed.
        if (_enemies != null && _enemies.Count != 0)
        {
            foreach (var item in _enemies)
            {
                item.Destr();
                Object.Destroy(item.getGameObject);
            }
        }

        // A new list replaces the old one, so the destroyed aircraft are no longer referenced.
        _enemies = new List<IAircraft>();

        totalEnemiesSpawned = 0;
        totalEnemiesEliminated = 0;
        isLevelStarted = false;
    }

    public LevelState state()
    {
        return default(LevelState);
    }

    public LevelConfig getConfig()
    {
        return _tutorialConfig;
    }

    public void Update(float deltaTime)
    {
    }
}
