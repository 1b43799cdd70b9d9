/*
 * Fires the nuke by spawning a NukeBomb0 projectile and handing it this weapon and the target,
 * which it later uses for its damage radius and damage.
 */
using UnityEngine;

public class NukeWeapon : BaseWeapon
{
	protected WeaponType _weaponType = WeaponType.NukeBomb0;

	public NukeWeapon(GameObject owner, WeaponConfig config) : base(owner, config) { }

	protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
	{
		var spawnedObject = (NukeProjectile)ProjectileFactory.CreateProjectile(_weaponType, from);

		spawnedObject.Init(this, to);
	}

	public override WeaponType getWeaponType()
	{
		return _weaponType;
	}
}
