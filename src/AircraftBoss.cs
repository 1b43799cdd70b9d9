/*
 * Drives a boss aircraft that flies between preset waypoints around the origin, hovers at each one
 * while it fires its weapon parts on a timed schedule, and then moves to a neighbouring waypoint.
 * InitializeAircraft must run first: it rebuilds the waypoint list, picks a start waypoint, places
 * the boss outside it and sets up the weapons and shield. Move then switches each frame between an
 * approach phase and a drifting phase, using the shared fields _isDrifting, _driftTime,
 * _shootIndex and _waypointIndex. The body only takes damage once all three weapon parts are at
 * zero hit points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AircraftBoss : BaseAircraft
{
    /// <summary>
    /// Set to true the first time the boss reaches a waypoint, so WingsOn is sent to the animation
    /// driver only once.
    /// </summary>
    private bool wingsOppened = false;
    private BossAnimationDriver _bossDriver;
    
    /// <summary>
    /// Index into _waypointsBacked of the waypoint being approached or drifted at; it only steps to
    /// a neighbour, wrapping at both ends.
    /// </summary>
    public int _waypointIndex;

    public BossMainWeapon mainWeapon;
    public BossSecondaryWeapon secondaryWeaponLeft;
    public BossSecondaryWeapon secondaryWeaponRight;
    public BossShield bossShield;
    private Vector2 _lookNormal;

    private const string SHILED_DESTRUCTOR_EFFECT = "StartEff2s";

    /// <summary>
    /// Working copy that is rebuilt from _waypointsRaw on every initialization; all movement
    /// targets are read from this list.
    /// </summary>
    public List<Vector2>  _waypointsBacked = new List<Vector2>();
    public List<Vector2>  _waypointsRaw    = new List<Vector2>();
    public List<Transform> _waypointTransformsRaw = new List<Transform>();

    /// <summary>
    /// Roll test value from the last Move call: the drift or approach direction projected onto the
    /// side axis of the facing.
    /// </summary>
    public float dot;

    public AircraftBoss()
    {
    }

    public IDamageReceiver receiver { get { return this; } }

    public override void InitializeAircraft(AircraftConfig configParam, SplineInterpolator splineParam = null, int z = 0, float currentTimeParam = 0)
    {
        _counter++;
        upgradeController = new UpgradeController(configParam.id + " " + _counter, _modPropertyHolder);
        _bossDriver = GetComponent<BossAnimationDriver>();
        

        config = configParam;
        tag = config.isFriendly ? "Player" : "Enemy";

        // Cleared first so that initializing again does not append a second copy of the waypoints.
        _waypointsBacked.Clear();
        foreach (Vector2 wP in _waypointsRaw)
        {
            float modifierX = 1;
            float modifierY = 1;
            _waypointsBacked.Add(new Vector2(wP.x * modifierX, wP.y * modifierY));
        }

        _modPropertyHolder.RegisterProperty(ModStats.HitPoints, maxHp);
        _modPropertyHolder.RegisterProperty(ModStats.Speed, speed);

        _waypointIndex = 0;


        // Start waypoint odds: index 2 with 1/2, index 3 with 1/4, index 5 with 1/8, otherwise
        // index 0 (1/8). The list therefore needs at least six entries.
        if (Random.Range(0, 2) == 1)
        {
            _waypointIndex = 2;
        }
        else
        {
            if (Random.Range(0, 2) == 1)
            {
                _waypointIndex = 3;
            }
            else
            {
                if (Random.Range(0, 2) == 1)
                {
                    _waypointIndex = 5;
                }
            }
        }


        // hpParameters layout: [0] body, [1] main weapon, [2] and [3] left and right secondary
        // weapons, [4] shield.
        maxHp.BaseValue = config.hpParameters[0];
        maxHp.Changed += OnMaxHpChanged;
        speed.BaseValue = configParam.movementSpeed;
        hp = maxHp.IntValue;


        // The boss spawns 2.4 times farther from the origin than its start waypoint, so it first
        // flies inward. For example, waypoint (1,0) gives a spawn at (2.4,0).
        Vector2 pos = _waypointsBacked[_waypointIndex] * 2.4f;
        realPos = pos;


        mainWeapon.Init((int)config.hpParameters[1], config.bossWeapons[0]);
        secondaryWeaponLeft.Init((int)config.hpParameters[2], config.bossWeapons[1]);
        secondaryWeaponRight.Init((int)config.hpParameters[3], config.bossWeapons[2]);
        if (bossShield != null)
        {
            bossShield.Init((int)config.hpParameters[4]);
        }
        // This works out to the unit vector toward the origin; for (1,0) it is (-1,0), giving an
        // angle of 180. Vector2.Angle only returns 0 to 180, so a negative y flips the angle into
        // the 180 to 360 range.
        normal = (_waypointsBacked[_waypointIndex] - realPos).normalized;
        float angle = Vector2.Angle(Vector2.right, normal);
        if (normal.y < 0)
        {
            angle = 360 - angle;
        }
        _angleTest = angle;
        transform.position = new Vector3(pos.x, pos.y, z);
        transform.rotation = Quaternion.Euler(0, 0, angle);

      

        // If the player's shield module is up, ShieldDestroyer knocks it down 4.2 seconds later.
        IModule shield = Game.ActiveEquipment.modulesHolder.getModuleByType(ModuleType.shield);
        if (shield != null && shield.isModuleUp)
        {
            StartCoroutine(ShieldDestroyer(4.2f, angle));
        }
        if (bossShield != null)
        {
            StartCoroutine(ShieldUp(2.2f));
        }
    }

    /// <summary>
    /// Waits t seconds and then raises the boss shield. It is only started when bossShield is
    /// assigned.
    /// </summary>
    private IEnumerator ShieldUp(float t)
    {
        yield return new WaitForSeconds(t);
        bossShield.shieldUp();
    }

    /// <summary>
    /// After t seconds, plays the effect and sound and forces the player's shield module off. The
    /// effect object is removed 5 seconds later.
    /// </summary>
    private IEnumerator ShieldDestroyer(float t, float angleZ)
    {
        yield return new WaitForSeconds(t);
        Game.sound.PlaySound(TapSfxType.ShieldDestroyer);
        GameObject  shieldDestroyer = ParticlesFactory.CreateParticles(SHILED_DESTRUCTOR_EFFECT);

        // Places the effect 1.5 units from the origin, opposite the boss heading, which puts it on
        // the boss's side. z = 10000 pushes it far along the depth axis, and the effect is turned
        // 90 degrees past the heading.
        shieldDestroyer.transform.position = new Vector3(-1.5f * Mathf.Cos(angleZ * Mathf.Deg2Rad), -1.5f * Mathf.Sin(angleZ * Mathf.Deg2Rad), 10000f);
        shieldDestroyer.transform.rotation = Quaternion.Euler(0, 0, angleZ + 90);

        IModule shield = Game.ActiveEquipment.modulesHolder.getModuleByType(ModuleType.shield);
        shield.forceDisable();

        // A negative drift time makes a drifting boss in Move hold still with its roll zeroed. It
        // also pushes the attack schedule back by 2 seconds.
        _driftTime = -2f;
        yield return new WaitForSeconds(5f);
        Destroy(shieldDestroyer.gameObject);
    }

    /// <summary>
    /// Keeps the same hit point fraction when the maximum changes. For example, hp 50 of 100 with a
    /// new maximum of 200 gives 100.
    /// </summary>
    private void OnMaxHpChanged()
    {
        var oldHp = hp;
        var oldHpMax = hpMax;
        hpMax = maxHp.IntValue;
        hp = (oldHp * hpMax) / oldHpMax;
    }

    /// <summary>
    /// Only one kind of hit counts: from a weapon whose type is the default WeaponType, with damage
    /// exactly equal to that weapon's getDamage(0). Each such hit removes 1 point. All other hits
    /// are ignored.
    /// </summary>
    public override void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
    {
        if (Game.playerBase.isDead) return;
        if (damage <= 0) return;
        if (hp <= 0) return;

        if (sourceWeapon != null)
        {
            if (sourceWeapon.getWeaponType() == default(WeaponType))
            {
                if (sourceWeapon.getDamage(0)==damage)
                {
                    damage = 1;
                }
                else
                {
                    return;
                }
               
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }
        // The body can only be hurt after the main weapon and both secondary weapons are
        // destroyed.
        if (mainWeapon.hp <= 0 && secondaryWeaponLeft.hp <= 0 && secondaryWeaponRight.hp <= 0)
        { 
            hp -= damage;
            if (hp <= 0) {
                // On death, pausing is disabled, the animation driver is marked dead, and
                // NukeSound and Destr are invoked by name after 1.3 and 5 seconds.
                Game.ui.hud.landscapePanel.allowPause(false);

                BossAnimationDriver driver = GetComponent<BossAnimationDriver>();
                driver.dead = true;
                Invoke("Destr", 5f);
             
                Invoke("NukeSound", 1.3f);
            }

        }

    }

    /// <summary>
    /// Only acts on levels numbered above 12. It ends the current drift and picks an adjacent
    /// waypoint in either direction with equal chance.
    /// </summary>
    public void StopDrifting()
    {
        if(Game.TrueLevelManager.currentLevel.getConfig().number <= 12)
        {
            return;
        }
        _driftTime = 0;
        float rand = Random.Range(0, 1f);
        if (rand >= 0.5f)
        {
            // Wraps forward. With 6 waypoints, index 5 becomes 0; going backward from index 0
            // gives -1, which is reset to 5.
            _waypointIndex = ++_waypointIndex % _waypointsBacked.Count;
        }
        else
        {
            _waypointIndex = --_waypointIndex;
            if (_waypointIndex < 0)
            {
                _waypointIndex = _waypointsBacked.Count - 1;
            }
        }

        _isDrifting = false;
    }

    /// <summary>
    /// Fires the current weapon at the player base from 5 units further along z. It does nothing
    /// while the base is dead, the weapon is disarmed or fire is held.
    /// </summary>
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

    /// <summary>
    /// Clears the projectiles of each weapon part before running the base cleanup.
    /// </summary>
    public override void DestrWithCleanRockets()
    {
        if (mainWeapon!=null)
        {
            mainWeapon._weapon.Clean();
        }
        if (secondaryWeaponLeft != null)
        {
            secondaryWeaponLeft._weapon.Clean();
        }
        if (secondaryWeaponRight != null)
        {
            secondaryWeaponRight._weapon.Clean();
        }
        base.DestrWithCleanRockets();

    }

    /// <summary>
    /// Runs one frame of movement and attacks. A dead boss does not move.
    /// </summary>
    public override void Move()
    {
        if (hp <= 0) return;
        _driftTime += Time.deltaTime;
        _directionWatcher += Time.deltaTime;
        // Flips _pingPong every 2 seconds, so the side-to-side drift reverses direction.
        if(_directionWatcher > 2)
        {
            _directionWatcher = 0;
            _pingPong *= -1 ;
        }

        if (!_isDrifting)
        {
            // A squared distance below 0.1 means the boss is within about 0.32 units of the
            // waypoint. This ends the approach and restarts the drift timer and attack schedule.
            if ((realPos - _waypointsBacked[_waypointIndex]).sqrMagnitude < 0.1f)
            {
                if (!wingsOppened)
                {
                    wingsOppened = true;
                    _bossDriver.WingsOn = true;
                }
                _isDrifting = true;
                _driftTime = 0;
                _shootIndex = 0;
            }
        }

        if (_isDrifting)
        {
            // Shot k fires once the drift time passes 1.4 + 0.4k seconds: 1.4, 1.8, 2.2, 2.6, 3.0
            // and 3.4 for cases 0 to 5. At most one step runs per frame.
            if (_driftTime > (1.4f + (_shootIndex * 0.4f)))
            {
                switch (_shootIndex)
                {
                    case 0:
                        secondaryWeaponLeft.Fire();
                        _bossDriver.LeftAttack = true;
                        break;
                    case 1:
                        secondaryWeaponRight.Fire();
                        _bossDriver.RightAttack = true;
                        break;
                    case 2:
                        _bossDriver.CentralAttack = true;
                        mainWeapon.Fire();
                        break;
                    case 3:
                        _bossDriver.LeftAttack = true;
                        secondaryWeaponLeft.Fire();
                        break;
                    case 4:
                        secondaryWeaponRight.Fire();
                        _bossDriver.RightAttack = true;
                        break;
                    case 5:
                        _bossDriver.LeftAttack = true;
                        secondaryWeaponLeft.Fire();

                        _bossDriver.RightAttack = true;
                        secondaryWeaponRight.Fire();
                        break;
                }
                // Indices above 5 match no case, so the index still climbs but nothing fires until
                // the drift ends at 5 seconds.
                _shootIndex++;
            }
        }

        //drifting
        if (_isDrifting)
        {
            if (_driftTime < 5)
            {
                // Set negative by ShieldDestroyer. The boss stays still until the time climbs back
                // past zero.
                if (_driftTime < 0)
                {
                    _bossDriver.MaxRoll = 0;
                    _bossDriver.XDirection = 0;
                    return;
                }
                // The boss drifts sideways along its local up axis while facing the origin.
                // _lookNormal points from the boss toward the origin.
                _driftDirection = transform.up.normalized;
                _driftDirection = _driftDirection * _pingPong;
                _lookNormal = -realPos.normalized;

                float angle = Vector2.Angle(Vector2.right, _lookNormal);
                if (_lookNormal.y < 0)
                {
                    angle = 360 - angle;
                }
                _angleTest = angle;
                transform.rotation = Quaternion.Euler(0, 0, angle);

                // Drifting is six times slower than approaching.
                Vector2 deltaPos = _driftDirection * Time.deltaTime * movementSpeed / 6;

                // (y, -x) is the look direction turned -90 degrees. The sign of the projection
                // sets the roll side.
                dot = Vector2.Dot(new Vector2(_lookNormal.y, -_lookNormal.x), _driftDirection);
                _bossDriver.MaxRoll = 0.3f;

                if (dot < 0)
                {
                    _bossDriver.XDirection = -1f;
                }
                else
                {
                    _bossDriver.XDirection = 1f;
                }
               
                // realPos and transform.position get the same step so that they stay in sync, and
                // z is left unchanged.
                realPos += deltaPos;

                transform.position += (Vector3)deltaPos;
                Debug.DrawRay(realPos, _driftDirection * 3, Color.red);
            }
            else
            {
                // After 5 seconds the boss leaves for a neighbouring waypoint, using the same
                // wrapping as StopDrifting.
                float rand = Random.Range(0, 1f);
                if (rand >= 0.5f)
                {
                    _waypointIndex = ++_waypointIndex % _waypointsBacked.Count;
                }
                else
                {
                    _waypointIndex = --_waypointIndex;
                    if (_waypointIndex < 0)
                    {
                        _waypointIndex = _waypointsBacked.Count - 1;
                    }
                }

                _isDrifting = false;
            }
        }
        else
        {
            // Approach phase: the boss moves straight toward the waypoint while still facing the
            // origin.
            normal = (_waypointsBacked[_waypointIndex] - realPos).normalized;
     
            _lookNormal = -realPos.normalized;
            float angle = Vector2.Angle(Vector2.right, _lookNormal);
            if (_lookNormal.y < 0)
            {
                angle = 360 - angle;
            }
            _angleTest = angle;
            transform.rotation = Quaternion.Euler(0, 0, angle);


            dot = Vector2.Dot(new Vector2(_lookNormal.y, -_lookNormal.x), normal);
            _bossDriver.MaxRoll = 0.7f;

            // Roll is zeroed when the path is mostly along the facing direction, that is, when the
            // absolute side projection is below 0.3.
            if (Mathf.Abs(dot) < 0.3f)
            {
                _bossDriver.XDirection = 0;
            }
            else if (dot<0)
            {
                _bossDriver.XDirection = -1f;
            }
            else
            {
                _bossDriver.XDirection = 1f;
            }
          

            
            Vector2 deltaPos = (normal * Time.deltaTime * movementSpeed);
            

            realPos += deltaPos;

            transform.position += (Vector3)deltaPos;
            Debug.DrawRay(realPos, normal * 3, Color.red);
        }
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
