/*
 * Drops a nuke from a point 10 units out from the world origin onto a target. It flies straight
 * in, starts a child Animator, deals one flat area hit after a short delay, and destroys itself.
 * NukeWeapon calls Init right after spawning. Start then derives the start point and speed from
 * the stored target.
 */
using UnityEngine;

public class NukeProjectile : Projectile
{
	[SerializeField] private float _time = 2f;

	void Start()
	{
		// Example: target (3,4) gives facing (-0.6,-0.8), start (6,8) and distance 5, so with
		// _time 2 the speed is 2.5 units per second.
		transform.right = (Vector2.zero - (Vector2)_to).normalized;

		_from = transform.right * -10;
		transform.position = _from;
		_speed = Vector3.Distance(_from, _to) / _time;
		tag = "Player";
	}

	public void Init(NukeWeapon weaponParam, Vector2 to)
	{
		_to = to;
		weapon = weaponParam;

		transform.position = to;
		transform.right = (Vector2.zero - to).normalized;
	}

	private void Reset()
	{
		weaponType = WeaponType.NukeBomb0;
	}

	// Update is called once per frame
	protected override void Update()
	{
		if (Vector3.Distance(transform.position, _to) > 0.01f)
		{
			transform.position = Vector3.MoveTowards(transform.position, _to, _speed * Time.deltaTime);
		}
		else
		{
			GetComponentInChildren<Animator>().enabled = true;
			// Disabling the component keeps Update from scheduling these calls again each frame,
			// and Invoke still fires on a disabled component.
			enabled = false;
			Invoke("Damage", 0.25f);
			Invoke("Destr", 2f);
		}
	}

	private void Damage()
	{
		if (weapon == null)
		{
			return;
		}
		Game.sound.PlaySound(TapSfxType.Nuke);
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
	private System.Collections.IEnumerator DestroyCoroutine()
	{
		yield return new WaitForSeconds(2);
		Destroy(gameObject);
	}

}
