/*
 * Moves a standard aircraft along a Hermite spline and handles its firing. InitializeAircraft
 * registers its stat properties, picks a weapon from the config, and places and faces the plane at
 * the spline point for the start time. Move runs each unpaused frame from the base class Update:
 * it advances spline time, moves realPos and fires when the plane is close enough to the origin. A
 * friendly plane drops one aid box and then leaves, while an enemy fires whenever its weapon is
 * ready within range. A plane off-screen, or a group whose members are all off-screen, moves ten
 * times faster.
 */
using UnityEngine;

public class AircraftRegular : BaseAircraft
{
    public override void InitializeAircraft(AircraftConfig configParam, SplineInterpolator splineParam = null, int z = 0, float currentTimeParam = 0f)
    {
        // The static counter gives each upgrade controller a distinct id; for example, the third
        // plane initialized with config id "jet" gets "jet 3".
        ++_counter;

        upgradeController = new UpgradeController(configParam.id + " " + _counter, _modPropertyHolder);
        config = configParam;

        tag = config.isFriendly ? "Player" : "Enemy";

        _modPropertyHolder.RegisterProperty(ModStats.HitPoints, maxHp);
        _modPropertyHolder.RegisterProperty(ModStats.Speed, speed);

        maxHp.BaseValue = configParam.hp;
        // The handler is subscribed only after the base value is set, so this first assignment
        // does not reach OnMaxHpChanged.
        maxHp.Changed += OnMaxHpChanged;

        speed.BaseValue = configParam.movementSpeed;

        if (config.isFriendly)
        {
            _currentWeapon = new AidBoxWeapon(gameObject, new WeaponConfig(config));
        }
        else if (config.isMinigun)
        {
            _currentWeapon = new MinigunWeapon(gameObject, new WeaponConfig(config), new Vector3(0, 0, 10));
            ((MinigunWeapon)_currentWeapon).SetWeaponParticlesController(null);
        }
        else
        {
            _currentWeapon = new ProjectileWeapon(gameObject, new WeaponConfig(config));
        }

        _currentWeapon.loadInifinityAmmo();
        spline = splineParam;

        // A start time of zero is replaced by one frame's worth of travel, so the plane starts
        // just past the first spline sample.
        if (currentTimeParam == 0)
        {
            currentTime = Time.deltaTime * movementSpeed;
        }
        else
        {
            currentTime = currentTimeParam;
        }

        Vector2 startingPosition = spline.GetHermiteAtTime(currentTime);

        this.realPos = startingPosition;
        var startPosition = new Vector3(startingPosition.x, startingPosition.y, z);
        transform.position = startPosition;

        this.realPos = startingPosition;
        // The initial heading points toward the spline point one frame further along.
        this.normal = (spline.GetHermiteAtTime(currentTime + Time.deltaTime) - transform.position).normalized;


        // Vector2.Angle is unsigned (0 to 180), so a downward heading is mirrored into 180 to 360;
        // for example, normal (0, -1) gives 90, then 270.
        var rot = Vector2.Angle(Vector2.right, this.normal);
        if (this.normal.y < 0)
        {
            rot = 360 - rot;
        }

        transform.rotation = Quaternion.Euler(0f, 0f, rot);
        // hp starts full at the modified maximum, so modifiers already applied to maxHp count from
        // the first frame.
        hpMax = hp = maxHp.IntValue;
    }

    void OnMaxHpChanged()
    {
        // Keeps the same fraction of health when the maximum changes: hp 50 of 100, with the
        // maximum raised to 150, becomes 75.
        float oldHp = hp;
        float oldHpMax = hpMax;
        hpMax = maxHp.IntValue;
        hp = oldHp * hpMax / oldHpMax;

    }

    protected override void Fire()
    {
        if (Game.playerBase.isDead)
            return;
        if (_currentWeapon.isDisarm)
            return;

        if (holdAircraftFire)
        {
            return;
        }

        var projectileSpawnPosition = transform.position;
        // The projectile spawns five units further along z than the plane and is aimed at the
        // player base.
        projectileSpawnPosition.z = transform.position.z + 5;
        _currentWeapon.Fire(projectileSpawnPosition, Vector3.zero, Game.playerBase);
    }

    public override void Move()
    {
        // A dead plane neither moves nor fires; it waits until one of its death animations reaches
        // 99 percent outside a transition, then destroys itself.
        if (hp <= 0f)
        {
            var anistate = animator.GetCurrentAnimatorStateInfo(0);
            if (anistate.normalizedTime >= 0.99f
                    && (anistate.IsName("ded1") || anistate.IsName("ded2") || anistate.IsName("ded3")  || anistate.IsName("ded4")))
            {
                if (!animator.IsInTransition(0))
                    Destroy(this.gameObject);
            }
            return;
        }

        // While instant win is active, each frame deals 0.5 damage until the plane dies.
        if (Game.playerBase.instaWin)
        {
            ReceiveDamage(null, null, 0.5f);
            return;
        }

        _currentWeapon.Update(Time.deltaTime);

        float multipliedSpeed = 1;
        if (config.isFriendly)
        {
            // The test compares absolute coordinates with the bounds' max, so it checks a box
            // symmetric about the origin with one unit of margin.
            if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1 ||
                Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1
               )
            {
                multipliedSpeed = 10;
            }

            // Inside attack range of the origin the aid box is dropped and the weapon disarmed, so
            // Fire returns early on later frames and the drop happens once.
            if (Vector2.Distance(transform.position, Vector2.zero) < _currentWeapon.getAttackRange())
            {
                Fire();
                _currentWeapon.Disarm();
                _hasDropedAidBox = true;
            }

            bool aidJetTooFar = Mathf.Abs(realPos.x) > Game.ui.visibleBounds.max.x + 1 ||
                             Mathf.Abs(realPos.y) > Game.ui.visibleBounds.max.y + 1;

            // After the drop, once the plane is off-screen, destruction is scheduled a single
            // time, delayed by the weapon's remaining cooldown (fraction times maximum) plus one
            // frame.
            if (_hasDropedAidBox && aidJetTooFar && aidJetToDestroy == false)
            {
                aidJetToDestroy = true;
                Invoke("Destr", _currentWeapon.getCooldown01() * _currentWeapon.getMaxCooldown() + Time.deltaTime);
            }
        }
        else
        {
            // An ungrouped enemy speeds up on its own when off-screen. Grouped planes track
            // membership in group.Invisible and speed up only when every plane in the group is
            // listed there.
            if (group == null || group.Planes == null)
            {
                if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1 ||
                    Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1
                   )
                {
                    multipliedSpeed = 10;
                }
            }
            else
            {
                if (group.Invisible.Count == group.Planes.Count)
                {
                    multipliedSpeed = 10;
                }

                if (group.Invisible.Contains(this))
                {
                    if (Mathf.Abs(transform.position.x) <= Game.ui.visibleBounds.max.x + 1 &&
                        Mathf.Abs(transform.position.y) <= Game.ui.visibleBounds.max.y + 1)
                    {
                        group.Invisible.Remove(this);
                    }
                }
                else
                {
                    if (Mathf.Abs(transform.position.x) > Game.ui.visibleBounds.max.x + 1 ||
                        Mathf.Abs(transform.position.y) > Game.ui.visibleBounds.max.y + 1)
                    {
                        group.Invisible.Add(this);
                    }
                }
            }


            distance = Vector2.Distance(transform.position, Vector2.zero);
            if (distance < config.range && _currentWeapon.isAvailable())
            {
                Fire();
            }

        }

        // _currentIndex walks from 1 up to nodes.Count - 3, then wraps to 1 with time reset to 0;
        // with six nodes it goes 1, 2, 3, and after passing node 4's time it restarts.
        if (currentTime >= spline.nodes[_currentIndex + 1].Time)
        {
            if (_currentIndex < spline.nodes.Count - 3)
            {
                _currentIndex++;
            }
            else
            {
                _currentIndex = 1;
                currentTime = 0;
            }
        }

        var perFrameTime = Time.deltaTime * movementSpeed * multipliedSpeed;
        int safety = 0;
        float sampledDistance = 0;
        // Time advances until the sampled point differs from realPos, so the heading is never a
        // zero vector; after 25 tries the frame ends without moving.
        while (sampledDistance == 0)
        {
            nextPos = spline.GetHermiteAtTime(currentTime + perFrameTime);
            sampledDistance = Vector3.Distance(nextPos, realPos);

            if (currentTime >= spline.nodes[_currentIndex + 1].Time)
            {
                if (_currentIndex < spline.nodes.Count - 3)
                {
                    _currentIndex++;
                }
                else
                {
                    _currentIndex = 1;
                    currentTime = 0;
                }
            }
            if (sampledDistance == 0)
                currentTime += perFrameTime;
            safety++;
            if (safety == 25)
            {
                return;
            }
        }

        this.normal = (nextPos - realPos).normalized;
        Vector2 movementDelta = normal * perFrameTime;
        // With an offset, the plane sits on a circle around realPos: offset.x is an angle added to
        // the heading and offset.y is the radius. For example, heading 90 with offset (90, 2)
        // gives angle 180 and position realPos + (-2, 0).
        if (offset != null)
        {
            float aimAngle = Vector2.Angle(normal, Vector3.right);
            if (normal.y < 0)
            {
                aimAngle = 360 - aimAngle;
            }
            
            float pureAngle = offset.x;
            float result = (pureAngle + aimAngle) % 360;
            float radius = offset.y;
            realPos += movementDelta;
            float x = realPos.x + radius * Mathf.Cos(result * Mathf.Deg2Rad);
            float y = realPos.y + radius * Mathf.Sin(result * Mathf.Deg2Rad);
            Vector3 targetPosition = new Vector3(x, y, transform.position.z);

            transform.position = targetPosition;
        }
        else
        {
            realPos += movementDelta;
            transform.position += (Vector3)movementDelta;
        }

        var rot = Vector2.Angle(Vector2.right, this.normal);
        if (this.normal.y < 0)
        {
            rot = 360 - rot;
        }

        // Turning is capped at angularSpeed times ten degrees per call, not scaled by frame time.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0f, 0f, rot), config.angularSpeed * 10.0f);

        if (_shadowContainerTransform != null)
        {
            // The shadow follows the plane at a fixed diagonal offset.
            _shadowContainerTransform.position = transform.position + new Vector3(0.9f, -0.9f, 0);
        }

        // Because normal is unit length, movementDelta has length perFrameTime, so time advances
        // by perFrameTime squared over sampledDistance. A 0.1 step that sampled 0.2 units adds
        // 0.05, which keeps world speed steady where the spline is stretched.
        currentTime += perFrameTime * (movementDelta.magnitude / sampledDistance);
        // While the main UI screen is visible, the plane cleans up its weapon and removes itself.
        if (Game.ui.main.isVisible)
        {
            DestrWithCleanRockets();
            Destroy(gameObject);
        }
    }

    public override void DestroyWithAnimation()
    {
        Debug.Log("DestroyWithAnimation:");
    }

    public override void DestroyInstant()
    {
        Debug.Log("DestroyInstant:");
    }
}
