using UnityEngine;

public class TerminatorWeapon : BaseWeapon
{
	public TerminatorWeapon(GameObject owner, WeaponConfig _config) : base(owner, _config) { }

	/// <summary>
	/// Firing spawns nothing; the weapon only reports the Terminator type.
	/// </summary>
	protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
	{
	}

	public override WeaponType getWeaponType()
	{
		return WeaponType.Terminator;
	}
}
