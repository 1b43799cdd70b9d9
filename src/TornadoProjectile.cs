/*
 * Tornado that sits at the target point and pulses flat area damage five times, 0.75 seconds apart
 * from 0.25 to 3.25 seconds, then destroys itself at 3.5 seconds.
 */
using UnityEngine;

public class TornadoProjectile : Projectile
{
	void Start()
	{
		transform.position = _to;
		tag = "Player";
	}

	public void Init(TornadoWeapon weaponParam, Vector2 to)
	{
		_to = to;
		weapon = weaponParam;
	}

	private void Reset()
	{
		weaponType = WeaponType.Tornado;
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Update runs only once: disabling it keeps the schedule from being queued again each
		// frame, and the Invoke calls still fire.
		enabled = false;
		Invoke("Damage", 0.25f);
		Invoke("Damage", 1f);
		Invoke("Damage", 1.75f);
		Invoke("Damage", 2.5f);
		Invoke("Damage", 3.25f);
		Invoke("Destr", 3.5f);
	}

	private void Damage()
	{
		var hits = Physics2D.OverlapCircleAll(_to, weapon.getDamageRadius());
		foreach (var hit in hits)
		{
			if (hit.CompareTag(tag)) continue;
			var damageReceiver = hit.GetComponent<IDamageReceiver>();
			if (damageReceiver != null)
			{
				damageReceiver.ReceiveDamage(weapon, this, weapon.getDamage());
				Game.playerScores.addLevelScores(Config<BonusConfigs>.instance.singleHitScore);
			}
		}

		CheckCombos(hits);
	}

	private void Destr()
	{
		Destroy(gameObject);
	}
}
