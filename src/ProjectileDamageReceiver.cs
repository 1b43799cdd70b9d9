/*
 * Lets a projectile be shot down. Any damage destroys a projectile not tagged Player and spawns a
 * hit particle effect, while Player projectiles ignore damage.
 */
using UnityEngine;

public class ProjectileDamageReceiver : MonoBehaviour, IDamageReceiver
{
	public string statisticsGroup => null;

	public IAircraft getAircraft => null;

	public void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
	{
		if (this == null)
		{
			return;
		}
		if (!CompareTag("Player"))
		{
			Destroy(gameObject);
			var particles = ParticlesFactory.CreateParticles("Hit_v2_deton");
			particles.transform.localPosition = transform.position;
		}
	}

	public Transform getTransform => transform;

	public GameObject getGameObject => gameObject;

	public Collider2D getCollider => GetComponent<Collider2D>();
}
