/*
 * Moves an aircraft along a Hermite spline, fires when close to the origin, and handles hits and
 * death animations. InitializeAircraft must run first: it picks the weapon from the config, places
 * the aircraft on the spline and sets its heading. Move then advances the spline time each frame,
 * speeds the aircraft up tenfold while it is off-screen, and keeps the group's Invisible list
 * current. A friendly aircraft drops an aid box once and then removes itself; an enemy keeps
 * firing while in range.
 */
using UnityEngine;


public class AircraftImproved : BaseAircraft
{
    public AircraftImproved()
    {
    }

    public override void InitializeAircraft(AircraftConfig configParam, SplineInterpolator splineParam = null, int z = 0,
        float currentTimeParam = 0)
    {
        _counter++;
        upgradeController = new UpgradeController(configParam.id + " " + _counter, _modPropertyHolder);

        config = configParam;
        tag = config.isFriendly ? "Player" : "Enemy";

        _modPropertyHolder.RegisterProperty(ModStats.HitPoints, maxHp);
        _modPropertyHolder.RegisterProperty(ModStats.Speed, speed);

        // The base hit points are 2, so two counted hits kill an unmodified aircraft.
        maxHp.BaseValue = 2;
        maxHp.Changed += OnMaxHpChanged;
        speed.BaseValue = configParam.movementSpeed;


        // Friendly aircraft carry an aid box. Hostile ones get a minigun or a projectile weapon,
        // depending on the config.
        if (config.isFriendly)
        {
            _currentWeapon = new AidBoxWeapon(gameObject, new WeaponConfig(config));
        }
        else if (config.isMinigun)
        {
            _currentWeapon = new MinigunWeapon(gameObject, new WeaponConfig(config), new Vector3(0, 0, 10));
            (_currentWeapon as MinigunWeapon).SetWeaponParticlesController(null);
        }
        else
        {
            _currentWeapon = new ProjectileWeapon(gameObject, new WeaponConfig(config));
        }

        _currentWeapon.loadInifinityAmmo(0);

        spline = splineParam;

        // A zero start time means starting one frame's step into the spline rather than exactly at
        // time 0.
        if (Mathf.Approximately(currentTimeParam, 0))
        {
            currentTime = Time.deltaTime * movementSpeed;
        }
        else
        {
            currentTime = currentTimeParam;
        }

        Vector2 pos = spline.GetHermiteAtTime(currentTime);
        realPos = pos;

        Vector3 position = new Vector3(realPos.x, realPos.y, z);

        transform.position = position;
        realPos = pos;
        // The initial heading points from the current spline point to a point one frame further
        // along the spline.
        normal = (spline.GetHermiteAtTime(currentTime + Time.deltaTime) - transform.position).normalized;

        float angle = Vector2.Angle(Vector2.right, normal);
        if (normal.y < 0)
        {
            angle = 360 - angle;
        }

        transform.rotation = Quaternion.Euler(0, 0, angle);
        // Set last, so hpMax is already valid for any later OnMaxHpChanged call.
        hpMax = hp = maxHp.IntValue;
    }

    public override void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
    {
        if (Game.playerBase.isDead) return;

        if (damage <= 0) return;
        if (hp <= 0) return;

        // A finite hit counts only from a weapon other than Rocket1 whose base damage matches the
        // damage given, and it removes 1 point. Infinite damage, as sent by Move on instaWin,
        // skips this filter. Weaponless hits from an Upgrade source are ignored.
        if (sourceWeapon != null && damage < float.PositiveInfinity)
        {
            if (sourceWeapon.getWeaponType() != WeaponType.Rocket1 &&
                Mathf.Approximately(sourceWeapon.getDamage(0), damage))
            {
                damage = 1;
            }
            else
            {
                return;
            }
        }
        else if (source != null && source.GetType() == typeof(Upgrade))
        {
            return;
        }


        // Random.Range with integer bounds excludes the upper one, so this picks ded1, ded2 or
        // ded3.
        string animationName = "ded" + Random.Range(1, 4);

        hp -= damage;
        if (hp <= 0)
        {
            DeathRoutines(damage);
            Game.sound.PlaySound(TapSfxType.EnemyKill);
            if (!string.IsNullOrEmpty(animationName))
            {
                animator.SetTrigger(animationName);
            }

            // When the weapon has an explosion, the aircraft is destroyed at once, together with
            // the projectile. A MagneticProjectile source returns early instead. Otherwise the
            // death animation plays out and Move destroys the object.
            if (sourceWeapon != null && !string.IsNullOrEmpty(sourceWeapon.explosionParticle))
            {
                if (source != null && source.GetType() == typeof(MagneticProjectile))
                {
                    return;
                }

                GameObject explosion = ParticlesFactory.CreateParticles(sourceWeapon.explosionParticle);
                explosion.transform.position = transform.position;

                StopAllCoroutines();
                if (source != null)
                {
                    Destroy(source as GameObject);
                }

                Destroy(gameObject);
            }

            return;
        }

        if (sourceWeapon != null)
        {
            // The minigun (name compared case-insensitively) does not trigger the hit animation.
            if (sourceWeapon.getName().ToLower() != "minigun")
            {
                animationName = "HitIn";
                animator.SetTrigger(animationName);
            }
        }

        Game.sound.PlaySound(TapSfxType.EnemyHit);

        // Smoke is created only on the first non-lethal hit. It is attached to _smokeParticlesRoot
        // when set, otherwise to the aircraft itself.
        if (_smokeParticles == null)
        {
            _smokeParticles = ParticlesFactory.CreateParticles(_smokeParticlesName);
            _smokeParticles.transform.SetParent(
                _smokeParticlesRoot == null ? transform : _smokeParticlesRoot);
            _smokeParticles.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Rescales hp to keep its fraction of the maximum. For example, 1 of 2 with a new maximum of 4
    /// gives 2.
    /// </summary>
    private void OnMaxHpChanged()
    {
        var oldHp = hp;
        var oldHpMax = hpMax;
        hpMax = maxHp.IntValue;
        hp = (oldHp * hpMax) / oldHpMax;
    }

    protected override void Fire()
    {
        if (Game.playerBase.isDead) return;

        if (_currentWeapon.isDisarm)
        {
            return;
        }

        if (holdAircraftFire)
        {
            return;
        }

        Vector3 pos = transform.position;
        pos.z = transform.position.z + 5;
        
        _currentWeapon.Fire(pos, Vector2.zero, Game.playerBase);
    }

    public override void Move()
    {
        if (hp <= 0)
        {
            // The object is destroyed only when a death state is at least 99% played and the
            // animator is not in a transition.
            AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);
            if (animInfo.normalizedTime >= 0.99f)
            {
                if (animInfo.IsName("ded1") ||
                    animInfo.IsName("ded2") ||
                    animInfo.IsName("ded3") ||
                    animInfo.IsName("ded4"))
                {
                    if (!animator.IsInTransition(0))
                    {
                        Destroy(gameObject);
                    }
                }
            }
            return;
        }


        if (Game.playerBase.instaWin)
        {
            ReceiveDamage(null, null, Mathf.Infinity);
            return;
        }


        _currentWeapon.Update(Time.deltaTime);
        float speedMultiplier = 1;
        if (config.isFriendly)
        {
            // "Off-screen" means more than 1 unit beyond the visible bounds on either axis, tested
            // symmetrically through Mathf.Abs.
            if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1f ||
                    Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1f)
            {
                speedMultiplier = 10;
            }

            // The aid box is dropped on entering the weapon's attack range around the origin. The
            // weapon is then disarmed, so the drop happens only once.
            if (Vector2.Distance(transform.position, Vector2.zero) < _currentWeapon.getAttackRange())
            {
                Fire();
                _currentWeapon.Disarm();
                _hasDropedAidBox = true;
            }

            bool outOfBounds = Mathf.Abs(realPos.x) > Game.ui.visibleBounds.max.x + 1f ||
                               Mathf.Abs(realPos.y) > Game.ui.visibleBounds.max.y + 1f;
            // After the drop, once the aircraft is off-screen, Destr is scheduled a single time.
            // The delay covers the remaining cooldown plus one frame.
            if (_hasDropedAidBox && outOfBounds && !aidJetToDestroy)
            {
                aidJetToDestroy = true;
                Invoke("Destr",
                    _currentWeapon.getCooldown01() * _currentWeapon.getMaxCooldown() + Time.deltaTime);
            }
        }
        else
        {
            if (group == null || group.Planes == null)
            {
                if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1f ||
                    Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1f)
                {
                    speedMultiplier = 10;
                }
            }
            else
            {
                // A grouped plane only speeds up once every plane in the group is off-screen.
                if (group.Invisible.Count == group.Planes.Count)
                {
                    speedMultiplier = 10;
                }

                // Each plane adds itself to Invisible when it leaves the screen and removes itself
                // when it comes back.
                if (group.Invisible.Contains(this))
                {
                    if (!(Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1f) &&
                        !(Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1f))
                    {
                        group.Invisible.Remove(this);
                    }
                }
                else if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1f ||
                         Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1f)
                {
                    group.Invisible.Add(this);
                }
            }

            distance = Vector2.Distance(transform.position, Vector2.zero);
            if (distance < config.range && _currentWeapon.isAvailable())
            {
                Fire();
            }
        }


        // Steps to the next spline segment once its end node's time is passed. After segment Count
        // - 3 it wraps to segment 1 at time 0; for example, with 6 nodes the order is 1, 2, 3, 1.
        if (currentTime >= spline.nodes[_currentIndex + 1].Time)
        {
            if (_currentIndex < spline.nodes.Count - 2 - 1)
            {
                _currentIndex++;
            }
            else
            {
                _currentIndex = 1;
                currentTime = 0;
            }
        }

        float deltaTime = Time.deltaTime * movementSpeed * speedMultiplier;
        int breaker = 0;
        float deltaMagnitude = 0;
        // Samples ahead on the spline. If the sample lands on the current position, it pushes the
        // time forward and retries, up to 25 times; after that it skips this frame.
        while (deltaMagnitude == 0)
        {
            nextPos = spline.GetHermiteAtTime(currentTime + deltaTime);
            deltaMagnitude = Vector3.Distance(nextPos, realPos);
            if (currentTime >= spline.nodes[_currentIndex + 1].Time)
            {
                if (_currentIndex < spline.nodes.Count - 2 - 1)
                {
                    _currentIndex++;
                }
                else
                {
                    _currentIndex = 1;
                    currentTime = 0;
                }
            }

            if (deltaMagnitude == 0)
            {
                currentTime += deltaTime;
            }

            breaker++;
            if (breaker == 25)
            {
                return;
            }
        }

        normal = (nextPos - realPos).normalized;
        // The step length equals deltaTime, because normal is a unit vector.
        Vector2 dPos = normal * deltaTime;
        // offset.x is an angle added to the heading in degrees and offset.y is a radius. The drawn
        // position orbits realPos, which stays on the spline. For example, a heading of 90 with
        // offset (0,1) draws the aircraft 1 unit above realPos.
        if (offset != null)
        {
            float movementAngle = Vector2.Angle(normal, Vector3.right);
            if (normal.y < 0)
            {
                movementAngle = 360 - movementAngle;
            }

            float angleTmp = offset.x;
            float shift = (angleTmp + movementAngle) % 360;
            float radius = offset.y;
            realPos += dPos;

            float X = realPos.x + radius * Mathf.Cos(shift * Mathf.Deg2Rad);
            float Y = realPos.y + radius * Mathf.Sin(shift * Mathf.Deg2Rad);
            Vector3 finalPos = new Vector3(X, Y, transform.position.z);

            transform.position = finalPos;
        }
        else
        {
            realPos += dPos;
            transform.position += (Vector3)dPos;
        }

        float angle = Vector2.Angle(Vector2.right, normal);
        if (normal.y < 0)
        {
            angle = 360 - angle;
        }

        // Turning is capped at angularSpeed degrees per frame, scaled by the off-screen
        // multiplier.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, 0, angle),
            config.angularSpeed * speedMultiplier);

        if (_shadowContainerTransform != null)
        {
            _shadowContainerTransform.position = transform.position + new Vector3(0.9f, -0.9f, 0);
        }

        // Converts the distance travelled back into spline time, in proportion to the sampled
        // distance. For example, deltaTime 0.1 with a sample 0.2 units away moves 0.1 units and
        // advances the time by 0.05.
        currentTime += (deltaTime * (dPos.magnitude / deltaMagnitude));
    }

    /// <summary>
    /// Both destroy overrides only log a message in this class.
    /// </summary>
    public override void DestroyWithAnimation()
    {
        Debug.Log("DestroyWithAnimation:");
    }

    public override void DestroyInstant()
    {
        Debug.Log("DestroyInstant:");
    }
}
