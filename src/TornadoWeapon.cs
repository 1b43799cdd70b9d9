/*
 * Fires the tornado by spawning a TornadoProjectile at the shot origin, handing it this weapon and
 * the target, and tilting it -90 degrees about X.
 */
using UnityEngine;

public class TornadoWeapon : BaseWeapon
{
	protected WeaponType _weaponType = WeaponType.Tornado;

	public TornadoWeapon(GameObject owner, WeaponConfig config) : base(owner, config) { }

	protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
	{
		var spawnedObject = (TornadoProjectile)ProjectileFactory.CreateProjectile(_weaponType, from);
		spawnedObject.Init(this, to);
		spawnedObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
	}

	public override WeaponType getWeaponType()
	{
		return _weaponType;
	}
}
