/*
 * Rocket tower module that tags itself as the player's in Init and exposes no weapon; its
 * serialized config is separate from the one passed to Init.
 */
using UnityEngine;

public class RocketBaseModule : BaseModule {
	public IWeapon currentWeapon { get; private set; }

	[SerializeField]
	private ModuleConfig _config;
	public ModuleConfig config {
		get {
			return _config;
		}
	}

	protected float _currentCooldown = 0;

	protected string _statisticsGroup = "modules";
	public string statisticsGroup {
		get {
			return _statisticsGroup;
		}
	}

	public override void Init(ModuleConfig moduleConfig) {
		base.Init(moduleConfig);

		tag             = "Player";
		currentWeapon   = null;
	}
	
	private void Update() {
	}
	
	public override IWeapon getWeapon() {
		return currentWeapon;
	}

	public override ModuleType getModuleType() {
		return ModuleType.RocketTower;
	}
}
