/*
 * Module that, while up, keeps firing the Terminator weapon whenever the current level has enemies
 * left, and refills its ammo on every enable.
 */
using UnityEngine;
public class ReinforcementsModule : BaseModule {
	public TerminatorWeapon currentWeapon { get; private set; }

	public void Awake() {
		currentWeapon       = new TerminatorWeapon(gameObject, Config<WeaponsConfig>.instance.modular[3]);

		attachToMainUnit();

		// Weapon and module settings are read by index 3, so the config lists must keep this
		// order.
		mainUnitHpThreshold = Config<ModulesConfig>.instance.modules[3].mainUnitHpThreshold;
	}

	private void Update() {
		if (!IsModuleUp()) {
			return;
		}
		currentWeapon.Update(Time.deltaTime);

		ILevel level = Game.TrueLevelManager.currentLevel;
		// E.g. 5 spawned and 3 eliminated means enemies remain, so it fires if the weapon is
		// available.
		if (level != null && level.totalEnemiesSpawned > level.totalEnemiesEliminated) {
			destroyEnemies();
		}
	}

	public override ModuleType getModuleType() {
		return ModuleType.reinforcements;
	}

	public override IWeapon getWeapon() {
		return currentWeapon;
	}

	public void destroyEnemies() {
		if (currentWeapon.isAvailable()) {
			currentWeapon.Fire(Vector3.zero, Vector2.zero, null);
		}
	}

	public override void onEnable() {
		Game.data.weaponsAmmo.SetAmmo(WeaponType.Terminator, currentWeapon.getCapacity());
	}
}
