/*
 * Shield module that hands its weapon's DamageReduce property to the base and flags the base as
 * shielded while up. Its animator object is shown and started on enable, and hidden once its stop
 * animation ends on disable; both coroutines are started on the modules holder rather than on this
 * object.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ShieldModule : BaseModule {
	public ShieldWeapon currentWeapon { get; private set; }

	private Animator _shieldAnimator;

	private int[] levels;
	private void Awake() {
		_shieldAnimator   = GetComponentInChildren<Animator>(true);

		var shieldConfig  = Config<WeaponsConfig>.instance.modular.First(x => x.weaponType == WeaponType.Shield);
		currentWeapon     = new ShieldWeapon(gameObject, shieldConfig);
		OnModuleModeChanged += changePlayerBaseDmgReduce;

		attachToMainUnit();
		// attachToMainUnit must come first, since it sets mainUnit.
		mainUnit.damageReduce = currentWeapon.GetModProperty(ModStats.DamageReduce);

		mainUnit.damageReduce.BaseValue = shieldConfig.damageReduce;

		mainUnitHpThreshold = Config<ModulesConfig>.instance.modules.First(x => x.moduleType == ModuleType.shield).mainUnitHpThreshold;

		// Hashes of the four level bools, indexed by the upgrade count, so that count must stay
		// between 0 and 3.
		levels = new int[] {
			Animator.StringToHash("level0"),
			Animator.StringToHash("level1"),
			Animator.StringToHash("level2"),
			Animator.StringToHash("level3")
		};
	}

	private void changePlayerBaseDmgReduce() {
		mainUnit.isAffectedByShield = isModuleUp;
	}

	public override void onEnable() {
		base.onEnable();
		_shieldAnimator.gameObject.SetActive(true);
		mainUnit.isAffectedByShield = true;
		Game.ActiveEquipment.modulesHolder.StartCoroutine(startAnim());
	}

	private IEnumerator startAnim() {
		// The animator object may sit under an inactive parent; the coroutine waits until it is
		// active, plus one frame, before setting the bool and trigger.
		while(_shieldAnimator.gameObject.activeInHierarchy == false) {
			yield return null;
		}

		yield return null;

		_shieldAnimator.SetBool(levels[currentWeapon.upgradeController.upgrades.Count], true);

		_shieldAnimator.SetTrigger("start");
	}

	private void Update() {
		IsModuleUp();
	}

	public override void onDisable() {
		base.onDisable();
		mainUnit.isAffectedByShield = false;
		if (_shieldAnimator.gameObject.activeInHierarchy) {
			_shieldAnimator.SetTrigger("stop");
		}
		foreach (var level in levels) {
			_shieldAnimator.SetBool(level, false);
		}
		// Hidden once the stop animation is over, so it plays; a shield turned on meanwhile stays.
		Game.ActiveEquipment.modulesHolder.StartCoroutine(stopAnim());
		Debug.Log("make stop trigger");		
	}

	private IEnumerator stopAnim() {
		yield return null;

		// && binds tighter than ||: wait while in a transition, or while the stop state has not
		// finished one pass.
		while (_shieldAnimator.IsInTransition(0) || _shieldAnimator.GetCurrentAnimatorStateInfo(0).IsName("stop") && _shieldAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
			yield return null;
		}

		if (!isModuleUp) {
			_shieldAnimator.gameObject.SetActive(false);
		}
	}

	public override ModuleType getModuleType() {
		return ModuleType.shield;
	}

	public override IWeapon getWeapon() {
		return currentWeapon;
	}
}
