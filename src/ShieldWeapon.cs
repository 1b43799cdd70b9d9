/*
 * Base weapon whose name is reset to the Shield type's name.
 */
using UnityEngine;

public class ShieldWeapon : BaseWeapon
{
	public ShieldWeapon(GameObject owner, WeaponConfig config) : base(owner, config)
	{
		_weaponName = WeaponType.Shield.ToString();
	}
}
