/*
 * Cone-shaped pulse projectile. Init aims it and picks the range visual, and the first Update
 * disables the component and schedules the rest with Invoke. A trapezoid collider is built once,
 * three damage pulses hit overlapping colliders whose tag differs from the projectile's, looping
 * particles end at 2 s and the object is destroyed at 5 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MagneticProjectile : Projectile
{
    public ParticleSystem[] particles;
    PolygonCollider2D _collider2d;
    float _delay;
    float _duration = 1.35f;

    [SerializeField]
    GameObject _rectangle;

    public List<GameObject> ranges;

    public override void Init(Vector3 from, Vector3 to, ProjectileWeapon weaponParam)
    {
        _to = to;
        _direction = (Vector2)to - (Vector2)from;
        // Starts a tenth of a unit along the aim direction.
        transform.position = from + _direction.normalized / 10;
        tag = "Player";
        transform.right = _direction.normalized;
        weapon = weaponParam;

        // The number of DamageRadius upgrades picks the shown entry of ranges, and only that entry
        // stays active.
        int radiusUpgradeCount = weapon.getUpgradeController().upgrades.Count(x => x.ModificatorList.Count(y => y.Property == ModStats.DamageRadius) != 0);

        particles = ranges[radiusUpgradeCount].GetComponentsInChildren<ParticleSystem>();

        foreach (var range in ranges)
        {
            range.SetActive(range == ranges[radiusUpgradeCount]);
        }

        // Pulses wait for travel at 8.3 units per second; a target 16.6 units away gives a 2 s
        // delay.
        _delay = _direction.magnitude / 8.3f;
    }

    void Reset()
    {
        weaponType = WeaponType.EMP;
    }

    protected override void Update()
    {
        base.enabled = false;

        foreach (var v in particles)
        {
            var main = v.main;
            main.startLifetime = _duration;
            main.duration      = _duration;
        }

        particles[0].Play( true );
        GeneratePolygon();
        Invoke("Damage", _delay);
        Invoke("Damage", _delay + 0.4f);
        Invoke("Damage", _delay + 0.8f);
        Invoke("Off", 2);
        Invoke("Destr", 5);
    }

    public void GeneratePolygon()
    {
        _collider2d = _rectangle.AddComponent<PolygonCollider2D>();

        float width    = weapon.getDamageRadius();
        // Always 16 for a nonzero direction. The collider is 16 units long, 2 units wide at its
        // base and twice the damage radius wide at the far end.
        float distance = (_direction.normalized * 16).magnitude;

        Vector2[] points = new Vector2[]
        {
            new Vector2(1, 0), new Vector2(width, distance), new Vector2(-width, distance), new Vector2(-1, 0)
        };

        _collider2d.SetPath(0, points);
        _rectangle.transform.localRotation = Quaternion.Euler(0, 0, -90);
    }

    private void Damage()
    {
        var col = new Collider2D[10];
        Physics2D.OverlapCollider(_collider2d, new ContactFilter2D(), col);

        foreach (var c in col)
        {
            // Results fill from the start, so the first empty slot ends the scan; at most 10
            // colliders are hit per pulse.
            if (c == null)
                break;

            if(c.CompareTag(tag))
                continue;

            var target = c.GetComponent<IDamageReceiver>();

            if (target != null)
            {
                target.ReceiveDamage(weapon, this, weapon.getDamage(0));

                Game.playerScores.addLevelScores(Config<BonusConfigs>.instance.singleHitScore);
            }
        }

        base.CheckCombos(col);
    }

    private void Off()
    {
        foreach (var v in particles)
        {
            var main = v.main;
            main.loop = false;
        }
    }

    IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(2);
        
        Destroy(gameObject);
    }

    void Destr()
    {
        Destroy(gameObject);
    }
}
