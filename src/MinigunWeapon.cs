/*
 * Continuous-fire weapon whose spray is a particle system on the owner.
 * SetWeaponParticlesController must run before firing or updating, because both use the particles
 * and the controller it sets. Each shot gives the controller a one-second burst and full damage.
 * Each tick while a target is held, the spray is re-aimed and particle lifetime is stretched to
 * reach the target, and the spray stops once the target's transform is gone.
 */
using UnityEngine;


public class MinigunWeapon : BaseWeapon
{
    protected ParticleSystem _particles;

    protected Vector2 targetPoint;

    protected IDamageReceiver _target;

    protected MinigunParticlesController _particlesController;
    private Vector3 _offset;

    public static float MINIGUN_MAGNITUDE_COEF = 0.75f;

    public MinigunWeapon(GameObject owner, WeaponConfig config, Vector3 offset):base(owner, config){
        _weaponName = WeaponType.Minigun.ToString();
        _offset = offset;
    }

    public void SetWeaponParticlesController(MinigunParticlesController prtCtrl)
    {
        if (prtCtrl == null)
        {
            // When no controller is passed, a spray is instantiated from the factory prefab,
            // parented to the owner at _offset and given a new controller.
            _particles = Object.Instantiate(ProjectileFactory.instance.minigunParticles, owner.transform.position, Quaternion.identity);

            _particles.transform.SetParent(owner.transform, false);
            _particles.transform.localPosition = _offset;

            _particlesController = _particles.gameObject.AddComponent<MinigunParticlesController>();
        } else
        {
            _particlesController = prtCtrl;
            _particles = prtCtrl.GetComponent<ParticleSystem>();
        }
    }

    protected override void OnUpdate()
    {
        if (_target != null)
        {
            var main = _particles.main;
            main.startLifetime = 0;


            var trans = _target.getTransform;
            if (trans != null) {
                targetPoint = trans.position;
            } else {
                _particlesController.StopAllCoroutines();

                main.startLifetime = 0;
                
                _particles.Stop();
                _target = null;
                return;
            }

            Vector2 dir = (targetPoint - (Vector2)owner.transform.position);

            _particles.transform.right = dir.normalized;

            // Lifetime sized to reach the target; e.g. distance 8 with multiplier 2 gives 8 / 2 *
            // 0.75 = 3.
            main.startLifetime = new ParticleSystem.MinMaxCurve(dir.magnitude / _particles.main.startSpeedMultiplier * MINIGUN_MAGNITUDE_COEF);
        }
    }

    protected override void OnFire(Vector3 from, Vector2 to, IDamageReceiver target = null)
    {
        targetPoint = to;
        Game.sound.PlaySound(TapSfxType.MachineGunSpray);

        _target = target;

        _particlesController.OnFire(this, 1, _target, getDamage(Vector2.Distance(from, to)));
    }

    /// <summary>
    /// Distance is ignored, so minigun hits deal full damage at any range.
    /// </summary>
    public override float getDamage(float distance)
    {
        return _damage.Value;
    }

    public override void OnDestroy()
    {
        if (_particles != null)
        {
            // Detached with its world position kept and then stopped, so the spray is not removed
            // along with the owner; ParticlesAutoDestroyer is attached to it.
            _particles.transform.SetParent(null, true);
            _particles.Stop();
            _particles.gameObject.AddComponent<ParticlesAutoDestroyer>();

        }
    }

}
