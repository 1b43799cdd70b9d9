/*
 * Weapon that drops an AidBoxProjectile at the owner's position on each shot and keeps every
 * dropped box, so Clean can destroy the ones still alive.
 */
using System.Collections.Generic;

using UnityEngine;


public class AidBoxWeapon : BaseWeapon
{

    protected WeaponType _weaponType = WeaponType.AidBox0;

    List<Projectile> _spawnedProjectiles = new List<Projectile>();

    public AidBoxWeapon(GameObject owner, WeaponConfig config):base(owner, config){

    }


    protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
    {
        Vector3 dropPosition = owner.transform.position;
        dropPosition.z = 10050f;// keeps the aid box above other layers

        AidBoxProjectile prj = (AidBoxProjectile)ProjectileFactory.CreateProjectile(_weaponType, dropPosition);
        // Init sets the box's weapon, which its Update reads for the sound cue, so it has to
        // follow creation.
        prj.Init(this);

        _spawnedProjectiles.Add(prj);
    }


    public override void Clean()
    {
        base.Clean();
        for (int i = 0; i < _spawnedProjectiles.Count; i++)
        {
            // Boxes already destroyed compare equal to null under Unity's object comparison and
            // are skipped.
            if (_spawnedProjectiles[i] != null)
            {
                Object.Destroy(_spawnedProjectiles[i].gameObject);
            }
        }
        _spawnedProjectiles.Clear();
    }

}
