/// <summary>
/// Sound effect and music identifiers; None is 0, the default value that an unset field of this
/// type holds.
/// </summary>
public enum TapSfxType
{    
	None,
	Button,
	AidKit,
	EMP,
	MachineGunSingle,
	MachineGunSpray,
	RocketLaunch,
	EnemyHit,
	EnemyKill,
	EnemyMiss,
	Nuke,
	EnemyBomb,
	BaseDestroyed,
	BaseLowhp,
	ModuleOff,
	ModuleOn,
	Lose,
	Win,
	Rank,
	Chest,
	Timer,
	ShieldDestroyer,
	UIPopup,
	UIPurchase,
	UIUnlock,
	UIUpgrade,

	MusicMenu,
	MusicCombat
}
