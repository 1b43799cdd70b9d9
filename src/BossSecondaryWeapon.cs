/*
 * Side gun module of the boss, left or right by isLeft, with its own hp. Hits are ignored while
 * the boss shield has hp, and each counted hit costs one point and shows a miss animation. The
 * last point forwards one point of damage to the boss, stops its drift, disables this collider and
 * flags the wound animation. Fire shoots at the player base from the side launcher while hp
 * remains.
 */
using UnityEngine;

public class BossSecondaryWeapon : MonoBehaviour, IDamageReceiver
{

    public string statisticsGroup { get { return null; } }
    public IAircraft getAircraft { get { return TargetBaseAircraft; } }


    public AircraftBoss TargetBaseAircraft;
    public float hp;
    public bool isLeft;
    public BossAnimationDriver bd;
    public ProjectileWeapon _weapon;



    /// <summary>
    /// The tag is set to Enemy, so the CompareTag("Player") check in ReceiveDamage lets hits
    /// through; moduleHp is the number of counted hits needed.
    /// </summary>
    public void Init(int moduleHp, WeaponConfig weapon)
    {
        tag = "Enemy";
        hp = moduleHp;
        _weapon = new ProjectileWeapon(gameObject, weapon);
    }

    #region IDamageReceiver
    public void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
    {
        // Unity equality treats a destroyed component as null, so hits arriving after destruction
        // are ignored.
        if (this == null)
            return;

        if (TargetBaseAircraft.bossShield != null && TargetBaseAircraft.bossShield.hp > 0)
        {
            return;
        }

        // Only exact basic-rocket hits count, one point each; other weapons and modified damage are
        // ignored.
        if (sourceWeapon.getWeaponType() == WeaponType.Rocket0 && sourceWeapon.getDamage(0) == damage)
        {
            damage = 1;
        }
        else
        {
            return;
        }

        if (!CompareTag("Player"))
        {
            hp -= damage;
            if (hp <= 0)
            {
                // The boss receives damage 1 here, not the weapon's actual damage.
                TargetBaseAircraft.ReceiveDamage(sourceWeapon, source, damage);
                TargetBaseAircraft.StopDrifting();
                // With the collider off, no further hits reach this module.
                GetComponent<Collider2D>().enabled = false;
                TriggerDestroy();
            }
            else
            {
                if (isLeft)
                {
                    bd.AnimLeftMiss = true;
                }
                else
                {
                    bd.AnimRightMiss = true;
                }
            }
        }
    }

    public Transform getTransform { get { return transform; } }

    public GameObject getGameObject { get { return gameObject; } }

    public Collider2D getCollider { get { return GetComponent<Collider2D>(); } }
    #endregion

    void TriggerDestroy()
    {
        if (isLeft)
        {
            bd.AnimLeftWound = true;
        }
        else
        {
            bd.AnimRightWound = true;
        }
    }

    public void Fire()
    {
        if (hp <= 0)
        {
            return;
        }
        if (isLeft)
        {
            // The left gun uses launcher[1] and the right gun launcher[2]; each shot gets a random
            // offset between -0.8 and 0.8 on each axis.
            _weapon.Fire((Vector2)TargetBaseAircraft.launcher[1].transform.position, new Vector2(Random.Range(-0.8f, 0.8f), Random.Range(-0.8f, 0.8f)), Game.playerBase);
        }
        else
        {
            _weapon.Fire((Vector2)TargetBaseAircraft.launcher[2].transform.position, new Vector2(Random.Range(-0.8f, 0.8f), Random.Range(-0.8f, 0.8f)), Game.playerBase);
        }

        Game.sound.PlaySound(TapSfxType.EnemyMiss);
    }
}
