/// <summary>
/// None is -1, so SpawnEnemies (0) is the default, not None.
/// </summary>
enum freezerTutorialLevelStates {
  None = -1,
  SpawnEnemies,
  WaitForShoot,
  WaitForPosition,
  ShowTargetCircle,
  WaitForRocket,
  WaitForDestroy,
  WaitForVictory,
  Victory
}
