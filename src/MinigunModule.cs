/*
 * Turret module that picks the first damageable non-player collider within weapon range, turns its
 * tower toward it and fires the minigun weapon. Update drives everything: it drops a dead, distant
 * or missing target and rescans; otherwise it aims, scales the tracer particles to the distance
 * and, when no burst is running, fires once and starts aimAndShoot, whose _isShooting flag limits
 * shots to one per about 1.1 seconds.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class MinigunModule : BaseModule {
	public IWeapon          currentWeapon { get; private set; }

	[SerializeField]
	private MinigunParticlesController _particlesController = null;

	[SerializeField]
	private ParticleSystem  _flash = null;

	[SerializeField]
	private Animator        _animator = null;

	[SerializeField]
	private Transform       _tower = null;

	[SerializeField]
	private GameObject      _shoot = null;

	private Vector2         _moduleDirection;

	private BaseAircraft    _airCraft = null;

	public float            coef = 5.5f, Angle;

	public int              offsetAngle = -226;

	private bool            _isShooting;

	public void Awake() {
		_flash.Stop(true);
		// First throws if the weapons config has no minigun entry.
		var baseWeaponConfig    = Config<WeaponsConfig>.instance.modular.First(x => x.weaponType == WeaponType.Minigun);
		currentWeapon           = new MinigunWeapon(gameObject, baseWeaponConfig, Vector3.zero);
		(currentWeapon as MinigunWeapon).SetWeaponParticlesController(_particlesController);

		attachToMainUnit();

		// The tag matches the player's, so the range scan below and the radar skip this object.
		tag = "Player";
		mainUnitHpThreshold = Config<ModulesConfig>.instance.modules.First(x => x.moduleType == ModuleType.minigun).mainUnitHpThreshold;
	}

	public override void onDisable() {
		base.onDisable();

		StopAllCoroutines();

		_airCraft = null;

		// Reset here because StopAllCoroutines may halt aimAndShoot before it clears the flag,
		// which would block firing after re-enable.
		_isShooting = false;
		_shoot.SetActive(false);

		_animator.SetTrigger("idle");


		_flash.Stop(true);
		_flash.gameObject.SetActive(false);
	}

	private void Update() {
		if (!IsModuleUp()) {
			return;
		}

		if (_airCraft == null || _airCraft.hp <= 0) {
			_airCraft = null;
			StopAllCoroutines();
			
			_isShooting = false;
			_particlesController.setParticlesLifeTime(0);
			_shoot.SetActive(false);

			_animator.SetTrigger("idle");


			_flash.Stop(true);
			_flash.gameObject.SetActive(false);

			// The target is only chosen this frame; aiming and firing start on the next one. If
			// the chosen collider has no BaseAircraft, the target stays null and the scan repeats.
			var planes = Physics2D.OverlapCircleAll(transform.position, currentWeapon.getAttackRange());
			foreach (var item in planes) {
				if (item.CompareTag(tag)) {
					continue;
				}
				if (item.GetComponent<IDamageReceiver>() != null) {
					_airCraft = item.GetComponent<BaseAircraft>();

					break;
				}
			}
			return;
		} else if (_airCraft.gameObject.GetComponentInChildren<StealthModule>() != null && _airCraft.gameObject.GetComponentInChildren<StealthModule>().affectedByRadar) {
			_airCraft = null;
			_shoot.SetActive(false);
			return;
		}

		float dist = ((Vector2)_airCraft.transform.position - (Vector2)transform.position).magnitude;

		if (dist > currentWeapon.getAttackRange()) {
			_airCraft = null;
			_shoot.SetActive(false);
			return;
		}

		_flash.transform.position = _airCraft.transform.position + Vector3.back * 5f;

		_moduleDirection          = (Vector2)_airCraft.transform.position - (Vector2)_tower.transform.position;

		// Vector2.Angle is unsigned (0–180), so targets below the tower are mirrored into 180–360.
		// E.g. straight down: 90 becomes 270, then 270 - 226 = 44 degrees.
		var angle                 = Vector2.Angle(Vector2.left, _moduleDirection.normalized);
		if (_moduleDirection.normalized.y < 0) {
			angle = 360 - angle;
		}

		angle += offsetAngle;
		Angle  = angle;

		_tower.localRotation      = Quaternion.Euler(0, 0, angle);
		float length              = _moduleDirection.magnitude;

		_shoot.SetActive(true);
		_animator.SetTrigger("shoot");
		// Lifetime grows with distance: 11 units / 5.5 gives 2 seconds.
		_particlesController.setParticlesLifeTime(length / coef);

		if (_isShooting == false) {
			StartCoroutine("aimAndShoot");
			Game.sound.PlaySound(TapSfxType.MachineGunSingle);
			currentWeapon.Fire(_tower.position, _moduleDirection, _airCraft.GetComponent<IDamageReceiver>());
		}
	}

	private IEnumerator aimAndShoot() {
		_isShooting = true;

		yield return new WaitForSeconds(0.1f);
		_flash.Play(true);
		_flash.gameObject.SetActive(true);

		yield return new WaitForSeconds(1f);
		_isShooting = false;

		yield break;
	}

	public override IWeapon getWeapon() {
		return currentWeapon;
	}

	public override ModuleType getModuleType() {
		return ModuleType.minigun;
	}
}
