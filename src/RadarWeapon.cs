/*
 * Base weapon whose name is reset to the Radar type's name.
 */
using UnityEngine;

public class RadarWeapon : BaseWeapon
{
	public RadarWeapon(GameObject owner, WeaponConfig config) : base(owner, config)
	{
		_weaponName = WeaponType.Radar.ToString();
	}
}
