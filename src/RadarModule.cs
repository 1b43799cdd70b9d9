/*
 * Radar module whose uniform x/y scale equals the weapon's DamageRadius and follows its changes.
 * Its trigger callbacks flag the StealthModule of an entering plane as affectedByRadar while the
 * radar is up, and clear the flag on exit.
 */
using System.Linq;
using UnityEngine;

public class RadarModule : BaseModule {
	public RadarWeapon currentWeapon { get; private set; }

	private void Awake() {
		var radarConfig    = Config<WeaponsConfig>.instance.modular.First(x => x.weaponType == WeaponType.Radar);
		currentWeapon      = new RadarWeapon(gameObject, radarConfig);
	}

	public void Start() {
		attachToMainUnit();

		currentWeapon.GetModProperty(ModStats.DamageRadius).Changed += changeRadarRadius;

		var startRadius = currentWeapon.GetModProperty(ModStats.DamageRadius).Value;
		transform.localScale = new Vector3(startRadius, startRadius, 1);

		// Takes the threshold from the first modules entry by index, not by type.
		mainUnitHpThreshold = Config<ModulesConfig>.instance.modules[0].mainUnitHpThreshold;
	}

	private float radius {
		get {
			return transform.localScale.x; 
		}
		set { 
			// E.g. radius 3 gives scale (3, 3, 1).
			transform.localScale = new Vector3(value, value, 1);
		}
	}

	private void changeRadarRadius() {
		radius = currentWeapon.GetModProperty(ModStats.DamageRadius).Value;
	}

	private void Update() {
		// Polled only for its side effects: the HP threshold check and automatic re-enable.
		IsModuleUp();
	}

	private void OnTriggerEnter2D(Collider2D stealthPlane) {
		if (stealthPlane.CompareTag("Player") || !IsModuleUp()) {
			return;
		}

		StealthModule sm = stealthPlane.GetComponentInChildren<StealthModule>();
		if (sm != null) {
			sm.affectedByRadar = true;
		}
	}

	private void OnTriggerExit2D(Collider2D stealthPlane) {
		StealthModule sm = stealthPlane.GetComponentInChildren<StealthModule>();
		if (sm != null) {
			sm.affectedByRadar = false;
		}
	}

	private void OnTriggerStay2D(Collider2D stealthPlane) { 
		StealthModule sm = stealthPlane.GetComponentInChildren<StealthModule>();
		if (sm != null) {
			// Runs each physics step, so switching the radar off or on updates planes already
			// inside.
			sm.affectedByRadar = IsModuleUp();
		}
	}

	public override IWeapon getWeapon() {
		return currentWeapon;
	}

	public override ModuleType getModuleType() {
		return ModuleType.radar;
	}
}
