/// <summary>
/// Basic level states; None is 0, the enum's default value.
/// </summary>
public enum basicLevelStates {
	None,
	WaitForEnemiesEliminated,
	SpawnNewEnemy,
	EnemiesEliminated,
	ShowPlot,
	BossPhase,
	Victory,
	Lose
}
