/// <summary>
/// Endless level states; None is 0, the default value.
/// </summary>
enum endlessLevelStates {
  None,
  WaitForEnemiesEliminated,
  SpawnNewEnemy,
  EnemiesEliminated,
  Lose
}
