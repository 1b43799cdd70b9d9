/*
 * Plays the minigun spray and spreads one shot's damage over a short burst on a single target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MinigunParticlesController : MonoBehaviour {

    [SerializeField] ParticleSystem _particles;

    private IDamageReceiver _target;
    private IWeapon sourceWeapon;

    public float coef = 1f;

    void Awake()
    {
        if (_particles == null) {
            _particles = GetComponent<ParticleSystem>();
        }
    }
    public void OnFire(IWeapon weapon, float burstTime, IDamageReceiver target, float damage)
    {
        sourceWeapon = weapon;
        _particles.Play(true);
        _target = target;
        // Particles stop after burstTime, while damage arrives in five ticks 0.2 s apart, each a
        // fifth; e.g. 10 damage lands as five 2-point hits between 0 and 0.8 s.
        Invoke("StopParticles", burstTime);

        StartCoroutine(BurstCoroutine(damage));
    }

    IEnumerator BurstCoroutine(float damage)
    {
        for (int i = 0; i < 5; i++)
        {
            if (_target != null)
            {
                float dmg = _target.getTransform.CompareTag("Player") ? damage / 5 : damage / 5;
                _target.ReceiveDamage(sourceWeapon, null, dmg);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    public void setParticlesLifeTime(float lifeTime)
    {
        if (lifeTime == 0)
        {
            // A zero lifetime also cancels pending damage ticks and stops the spray before the
            // lifetime is set to 0.
            StopAllCoroutines();
            StopParticles();
        }

        var main = _particles.main;
        main.startLifetime = lifeTime / _particles.main.startSpeedMultiplier * coef;
    }

    private void StopParticles()
    {
        _particles.Stop();
    }
    
}
