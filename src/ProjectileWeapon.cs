/*
 * Generic projectile weapon whose stats are moddable properties seeded from the config. Each shot
 * spawns a projectile from the factory, makes it damageable and tracks it, so Clean can remove
 * every projectile and cloud the weapon produced.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProjectileWeapon : BaseWeapon
{
	/// <summary>
	/// Ammo count at or below which the low-ammo warning is triggered.
	/// </summary>
	public const int ammoThreshold = 5;
	protected WeaponType _weaponType;
	protected List<GameObject> _spawnedGameObjects = new List<GameObject>();

	public WeaponType WeaponType { get => _weaponType; }

	public ProjectileWeapon(GameObject owner, WeaponConfig config)
	{
		// Each stat is registered with the holder first. The holder goes to the UpgradeController
		// last, after all base values have been set from the config.
		_modPropertyHolder.RegisterProperty(ModStats.AttackRange, _attackRange);
		_modPropertyHolder.RegisterProperty(ModStats.Damage, _damage);
		_modPropertyHolder.RegisterProperty(ModStats.DamageRadius, _damageRadius);
		_modPropertyHolder.RegisterProperty(ModStats.ReloadSpeed, _maxCooldown);
		_modPropertyHolder.RegisterProperty(ModStats.Speed, _speed);
		_modPropertyHolder.RegisterProperty(ModStats.Capacity, _capacity);
		_modPropertyHolder.RegisterProperty(ModStats.DamageReduce, _damageReduce);
		_modPropertyHolder.RegisterProperty(ModStats.Duration, _duration);
		_modPropertyHolder.RegisterProperty(ModStats.EffectDuration, _effectDuration);
		_modPropertyHolder.RegisterProperty(ModStats.EffectStrength, _effectStrength);
		_modPropertyHolder.RegisterProperty(ModStats.DamagePerSecond, _effectDamagePerSecond);

		_owner = owner;
		_weaponConfig = config;
		_statisticsGroup = config.statisticsGroup;
		_damageRadius.BaseValue = config.damageRadius;

		_weaponName = config.weaponName;
		_attackRange.BaseValue = config.attackRange;
		_damage.BaseValue = config.damage;
		_maxCooldown.BaseValue = config.cooldown;
		_weaponType = config.weaponType;
		_speed.BaseValue = config.projectileSpeed;
		_duration.BaseValue = config.duration;
		_effectDuration.BaseValue = config.effectDuration;
		_effectStrength.BaseValue = config.effectStrength;
		_effectDamagePerSecond.BaseValue = config.effectDamagePerSecond;

		_icon = config.icon;

		upgradeController = new UpgradeController(_weaponName, _modPropertyHolder);
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
	{
		// The warning repeats on every basic-rocket shot while ammo is 5 or less. It is skipped
		// with infinite ammo, with no level, or in tutorials.
		if (!Game.ActiveEquipment.IsInfinityAmmo() && _weaponType == WeaponType.Rocket0 &&
			getAmmo() <= ammoThreshold && Game.TrueLevelManager.currentLevel != null &&
			Game.TrueLevelManager.currentLevel.getConfig().levelType != LevelType.None)
		{
			Game.ui.hud.landscapePanel.lowAmmo.SetActive(true);
			Game.sound.PlayAmmoAlarm();
		}

		// The projectile takes its speed and its owner's tag from this weapon in Init.
		var spawnedObject = ProjectileFactory.CreateProjectile(_weaponType, from);
		spawnedObject.Init(from, to, this);

		// Gives the projectile a damage receiver so that it can itself be hit and destroyed.
		spawnedObject.gameObject.AddComponent<ProjectileDamageReceiver>();
		_spawnedGameObjects.Add(spawnedObject.gameObject);
	}

	public override void Clean()
	{
		base.Clean();
		// Entries already destroyed elsewhere are skipped, and the list is then cleared so later
		// shots start a fresh list.
		for (int i = 0; i < _spawnedGameObjects.Count; i++)
		{
			if (_spawnedGameObjects[i] != null)
			{
				Object.Destroy(_spawnedGameObjects[i].gameObject);
			}
		}
		_spawnedGameObjects.Clear();
	}

	public override void addForClean(GameObject deployedCloud)
	{
		_spawnedGameObjects.Add(deployedCloud);
	}

	public override WeaponType getWeaponType()
	{
		return _weaponType;
	}
}
