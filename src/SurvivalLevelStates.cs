/// <summary>
/// States of a survival level; None is 0, which is the enum's default value.
/// </summary>
public enum SurvivalLevelStates {
  None,
  SpawnNewEnemy,
  InProgress,
  Victory,
  DestroyingEnemies,
  DestroyingEnemiesAfterTimeOut,
  Lose
}
