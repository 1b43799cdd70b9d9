using UnityEngine;

public class TerminatorWeapon : BaseWeapon
{
	public TerminatorWeapon(GameObject owner, WeaponConfig _config) : base(owner, _config) { }

	/// <summary>
	/// Firing spawns nothing; every enemy aircraft in flight takes damage equal to its hp, so each
	/// dies through its own damage path.
	/// </summary>
	protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
	{
		foreach (var aircraft in Object.FindObjectsOfType<BaseAircraft>())
		{
			if (aircraft.CompareTag("Enemy"))
			{
				aircraft.ReceiveDamage(this, null, aircraft.hp);
			}
		}
	}

	public override WeaponType getWeaponType()
	{
		return WeaponType.Terminator;
	}
}
