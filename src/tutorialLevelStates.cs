/// <summary>
/// Level tutorial states.
/// </summary>
enum tutorialLevelStates {
  /// <summary>
  /// None is -1, so default(tutorialLevelStates) is SpawnFirstEnemy (0), and the states count up to
  /// Victory at 13.
  /// </summary>
  None = -1,
  SpawnFirstEnemy,
  Intro,
  ShowBase,
  ShowWeapons,
  ShowEnemy,
  WaitForShoot,
  WaitForPosition,
  ShowTargetCircle,
  WaitForRocket,
  WaitforSecondEnemy,
  SpawnSecondEnemy,
  WaitForDestroy,
  WaitForVictory,
  Victory
}
