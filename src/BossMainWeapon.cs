using UnityEngine;

/// <summary>
/// Central boss gun: a damageable module with its own hp, which counts only exact basic-rocket hits as
/// one point each.
/// </summary>
public class BossMainWeapon : MonoBehaviour, IDamageReceiver
{

    public string statisticsGroup { get { return null; } }
    public IAircraft getAircraft { get { return TargetBaseAircraft; } }

   
    public AircraftBoss TargetBaseAircraft;
    public float hp;
    public BossAnimationDriver bd;
    public ProjectileWeapon _weapon;



    public void Init(int moduleHp, WeaponConfig weapon)
    {
        tag = "Enemy";
        hp = moduleHp;
        _weapon = new ProjectileWeapon(gameObject, weapon);
    }

    #region IDamageReceiver
    public void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
    {
        // Unity null check: a destroyed module can still get hits queued for the same frame.
        if (this == null)
            return;

        if (TargetBaseAircraft.bossShield != null && TargetBaseAircraft.bossShield.hp > 0)
        {
            return;
        }

        // Only a basic-rocket hit whose damage equals the weapon's base damage counts, and counts as 1,
        // so moduleHp is the number of basic-rocket hits needed; everything else is ignored.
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
                // The module's killing hit is forwarded to the boss with damage 1, not the
                // weapon's damage.
                TargetBaseAircraft.ReceiveDamage(sourceWeapon, source, damage);
                TargetBaseAircraft.StopDrifting();
                // The collider is turned off so the destroyed module stops taking hits.
                GetComponent<Collider2D>().enabled = false;
                TriggerDestroy();
            }
            else
            {
                bd.AnimCenterMiss = true;
            }
        }
    }

    public Transform getTransform { get { return transform; } }

    public GameObject getGameObject { get { return gameObject; } }

    public Collider2D getCollider { get { return GetComponent<Collider2D>(); } }
    #endregion

    void TriggerDestroy()
    {
        bd.AnimCenterWound = true;
    }

    public void Fire()
    {
        if (hp <= 0)
        {
            return;
        }
        _weapon.Fire((Vector2)TargetBaseAircraft.launcher[0].transform.position, Vector2.zero, Game.playerBase);
        Game.sound.PlaySound(TapSfxType.EnemyMiss);
    }

}
