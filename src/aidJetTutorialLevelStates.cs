/// <summary>
/// Level tutorial states.
/// </summary>
enum aidJetTutorialLevelStates {
	/// <summary>
	/// None is -1, so SpawnFirstJet is 0, Intro 1 and ShowBase 2. SpawnSecondJet = 4 skips 3, and
	/// Victory follows WaitForVictory as 13.
	/// </summary>
	None = -1,
	SpawnFirstJet,
	Intro,
	ShowBase,
	SpawnSecondJet = 4,
	WaitforEnemyies = 9,
	WaitForVictory = 12,
	Victory
}
