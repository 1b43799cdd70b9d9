/*
 * Holds projectile prefabs and clones the first one matching a WeaponType at a position with no
 * rotation. Awake publishes the static instance before anything else, because CreateProjectile
 * reads it. Awake then creates and initialises a Rocket0 and a NukeBomb0 projectile at (1000,
 * 1000, -1000).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProjectileFactory : MonoBehaviour {
    [SerializeField]
    private ParticleSystem _minigunParticles;

	public ParticleSystem minigunParticles{
		get { return _minigunParticles; }
	}
	
    public List<Projectile> prefabs;
    public static ProjectileFactory instance;
    void Awake() {
        instance = this;
        var projectile = ProjectileFactory.CreateProjectile(WeaponType.Rocket0, new Vector3(1000, 1000, -1000));
        projectile.Init(new Vector3(1000, 1000, -1000), new Vector3(1000, 1000, -1000),null);
        Destroy(projectile.gameObject);

        projectile = ProjectileFactory.CreateProjectile(WeaponType.NukeBomb0, new Vector3(1000, 1000, -1000));
        projectile.Init(new Vector3(1000, 1000, -1000), new Vector3(1000, 1000, -1000), null);
	}

	public static Projectile CreateProjectile(WeaponType weaponType, Vector3 position) {
        Projectile prefab;
        try {
            // First throws InvalidOperationException when no prefab matches. The catch turns that
            // into a logged error and a null result.
            prefab = instance.prefabs.First(x => x.weaponType == weaponType);
        } catch (System.InvalidOperationException) {
            Debug.LogError(weaponType + " was not found");
            return null;
        }
        return Instantiate(prefab, position, Quaternion.identity);
	}
}
