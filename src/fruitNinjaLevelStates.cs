/// <summary>
/// Level states for this mode; None is 0, the default.
/// </summary>
enum fruitNinjaLevelStates
{
  None,
  WaitForEnemiesEliminated,
  SpawnNewEnemy,
  EnemiesEliminated,
  Victory,
  Lose
}
