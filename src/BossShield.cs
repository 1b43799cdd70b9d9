/*
 * Takes hits for a boss shield: each hit lowers hp and starts the shield reaction on the animation
 * driver, and zero hp disables the collider and switches the shield off.
 */
using UnityEngine;

public class BossShield : MonoBehaviour, IDamageReceiver
{
	public AircraftBoss TargetBaseAircraft;
	public float hp;
	public BossAnimationDriver bd;

	public string statisticsGroup
	{
		get { return null; }
	}

	public IAircraft getAircraft
	{
		get { return TargetBaseAircraft; }
	}

	public void Init(int moduleHp)
	{
		tag = "Enemy";
		hp = moduleHp;
	}

	public void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
	{
		// Unity's overloaded equality makes this true for a destroyed component.
		if(this == null)
			return;
		// An EMP hit deals the remaining hp, which empties the shield at once; a Rocket2 hit equal
		// to getDamage(0f) deals only 1.
		if (sourceWeapon.getWeaponType() == WeaponType.EMP) {
			damage = hp;
		}

		if (sourceWeapon.getWeaponType () == WeaponType.Rocket2 && sourceWeapon.getDamage(0f) == damage) {
			damage = 1f;
		}

		// A shield tagged Player takes no damage; Init tags it Enemy.
		if (!CompareTag("Player"))
		{
			hp -= damage;
			if (hp <= 0.0f)
			{
				GetComponent<Collider2D>().enabled = false;
				TriggerDestroy();
			}
            bd.ShealdOnAndReaction = true;
		}
	}

	public Transform getTransform
	{
		get { return transform; }
	}

	public GameObject getGameObject
	{
		get { return gameObject; }
	}

	public Collider2D getCollider
	{
		get { return GetComponent<Collider2D>(); }
	}

	void TriggerDestroy()
	{
        bd.ShealdOff = true;
	}
    public void shieldUp()
    {
        bd.ShealdOnAndReaction = true;
    }


}
