/*
 * Base class for aircraft components that holds health, stat properties, spline path state and the
 * current weapon, and handles damage, death and cleanup. Unity's Update calls the virtual Move
 * each unpaused frame, then ticks the upgrade controller. ReceiveDamage lowers hp; on a kill,
 * DeathRoutines updates quests, the kill count and coin rewards. The plane then either starts a
 * death animation or, after a one-hit kill with an explosion, is destroyed at once. OnDestroy
 * removes the plane from its group and raises Destroyed however the object was destroyed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;
using Rigidbody2D = UnityEngine.Rigidbody2D;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Rigidbody2D))]
public class BaseAircraft : MonoBehaviour, IModPropertyHolder, IAircraft, IDamageReceiver
{
    /// <summary>
    /// Counts initialized aircraft across all instances; AircraftRegular uses it to name upgrade
    /// controllers.
    /// </summary>
    protected static int _counter = 0;

    public Text textHp;

    public Action<IAircraft> _destroyed;
    public Action<IAircraft> Destroyed { get { return _destroyed; } set { _destroyed = value; } }

    public Transform[] launcher;

    protected float _driftTime;
    protected bool _isDrifting;
    

    [SerializeField]
    protected string _smokeParticlesName = "Smoke_forPlane";
    [SerializeField]
    protected AircraftType _aircraftType;
    [SerializeField]
    protected Transform _shadowContainerTransform;
    [SerializeField]
    protected Transform _smokeParticlesRoot;
    [SerializeField]
    protected bool _drawDebug;

    /// <summary>
    /// A spawned object whose name ends with this letter earns the base coin reward; any other
    /// ending earns the base reward times the multiplier.
    /// </summary>
    public const string DEFAULT_AIRCRAFT_POSTFIX = "z";
    public const int SUPER_AIRCRAFT_REWARD_MULTIPLIER = 2;

    protected BaseWeapon _currentWeapon;
    protected BaseWeapon[] _currentWeapons;

    /// <summary>
    /// Index of the spline segment being travelled; it starts at 1, and AircraftRegular.Move keeps
    /// it at or below nodes.Count - 3.
    /// </summary>
    protected int _currentIndex = 1;

    protected bool _hasDropedAidBox = false;
    protected bool aidJetToDestroy = false;

    /// <summary>
    /// Value includes modifiers, while BaseValue comes from the config or from UpdateBaseMoveSpeed.
    /// </summary>
    public ModProperty maxHp = new ModProperty(false);
    public ModProperty speed = new ModProperty(false);

    protected ModPropertyHolder _modPropertyHolder = new ModPropertyHolder();
    protected List<ModModificator> _baseMods = new List<ModModificator>();

    protected GameObject _smokeParticles;

    /// <summary>
    /// Disarm sets this flag and Rearm clears it; Fire returns early while it is set.
    /// </summary>
    public bool holdAircraftFire;

    public SplineInterpolator spline { get; set; }

    public float movementSpeed { get { return speed.Value; } }
    public float baseMovementSpeed { get { return speed.BaseValue; } }

    public float currentTime { get; set; }
    /// <summary>
    /// AircraftRegular.Move reads x as an angle in degrees and y as a radius around realPos.
    /// </summary>
    public jsonVector2 offset { get; set; }

    /// <summary>
    /// realPos is the position on the path itself; the transform can sit elsewhere when an offset
    /// is set.
    /// </summary>
    public Vector2 realPos { get; set; }
    public Vector2 nextPos { get; set; }
    public Transform shadowContainerTransform { get { return _shadowContainerTransform; } }

    public AircraftConfig config { get; protected set; }

    public int _pingPong = 1;
    public float hp { get; protected set; }
    public float hpMax { get; protected set; }

    public Vector3 normal { get; protected set; }
    public BaseWeapon currentWeapon { get { return _currentWeapon; } }

    public Animator animator { get; protected set; }

    public float distance { get; protected set; }

    protected Vector2 _driftDirection;

    public string statisticsGroup { get { return "aircraft"; } }
    public IAircraft getAircraft { get { return this; } }

    public AircraftGroup group { get; set; }

    public float _directionWatcher = 0;

    public AircraftType getAircraftType { get { return _aircraftType; } }
    public BaseAircraft getBaseAircraft { get { return this; } }

    protected int _shootIndex = 0;

    public float _angleTest = 0;

    public UpgradeController upgradeController { get; protected set; }

    public bool movingNext { get; protected set; }
    public bool drifting { get; protected set; }

    public bool isDead { get { return hp <= 0; } }

    #region Unity Callbacks
    /// <summary>
    /// Unity calls Reset in the editor when the component is added; it makes the required
    /// Rigidbody2D kinematic, with full kinematic contacts and continuous collision detection.
    /// </summary>
    protected void Reset()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        rb.isKinematic = true;
        rb.useFullKinematicContacts = true;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
    }

    protected void Awake()
    {
        // The animator is cached once; death and hit triggers in ReceiveDamage depend on it.
        animator = GetComponentInChildren<Animator>();
    }

    protected void OnMaxHPChanged()
    {
    }

    protected void OnDrawGizmos()
    {
        if (!_drawDebug || spline == null)
            return;

        Debug.DrawRay(transform.position, normal * 2, Color.yellow);

        var previous = spline.nodes[0].Point;

        // Draws 100 segments sampling spline time from 0.1 to 10; each segment's red channel is
        // twice its length, so longer steps show brighter.
        for (int i = 1; i <= 100; i++)

        {
            var t = i * 10f / 100f;
            var nextPos = spline.GetHermiteAtTime(t);
            var dist = (nextPos - previous).magnitude * 2;
            Gizmos.color = new Color(dist, 0, 0, 1f);
            Gizmos.DrawLine(previous, nextPos);

            previous = nextPos;
        }
    }
    #endregion

    #region IAircraft
    public virtual void InitializeAircraft(AircraftConfig configParam, SplineInterpolator splineParam = null, int z = 0, float currentTimeParam = 0)
    {
        Debug.Log("initialize");
    }

    protected void Update()
    {
        // While the game is paused, neither movement nor upgrades advance.
        if (Game.pause)
            return;
        Move();

        if (upgradeController != null)
        {
            upgradeController.FixedUpdate();
        }
    }

    public virtual void DestrWithCleanRockets()
    {
        if (currentWeapon != null)
        {
            currentWeapon.Clean();
        }

        if (gameObject != null)
            GameObject.Destroy(gameObject);
        
    }

    public void Destr()
    {
        GameObject.Destroy(this.gameObject);
    }

    protected virtual void Fire()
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
        projectileSpawnPosition.z = transform.position.z + 5;
        _currentWeapon.Fire(projectileSpawnPosition, Vector3.zero, Game.playerBase);
    }

    protected void NukeSound()
    {
        Game.sound.PlaySound(TapSfxType.Nuke);
    }

    protected void DeathRoutines(float damage)
    {
        // hp is forced to exactly 0, so isDead holds and later hits return early even when damage
        // overshot.
        hp = 0;

        if(textHp != null)
        {
            Destroy(textHp.gameObject);
            textHp = null;
        }

        if (upgradeController != null)
        {
            upgradeController.RemoveUpgrades();
        }
        _currentWeapon.OnDestroy();

        // This step expects _shadowContainerTransform to be assigned.
        _shadowContainerTransform.gameObject.SetActive(false);

        // The kill quest counts every death, including instant-win ones, while target quests
        // receive the object's name only outside instant win.
        Game.QuestManager.UpdateQuests(new QuestConfig { numericQParam = 1, questType = QuestType.KillThemAll });
        if (!Game.playerBase.instaWin)
        {
            Game.QuestManager.UpdateQuests(new QuestConfig { questType = QuestType.TargetHunt, stringQParam = name });
            Game.QuestManager.UpdateQuests(new QuestConfig { questType = QuestType.TargetExclusiveHunt, stringQParam = name });
            Game.QuestManager.UpdateQuests(new QuestConfig { questType = QuestType.TargetAvoid, stringQParam = name });
            Game.QuestManager.UpdateQuests(new QuestConfig { questType = QuestType.DestroyOnlySingleType, stringQParam = name });
        }
        Game.playerBase.IncrementKills();

        // Coins are paid only for finite damage, in a non-endless level whose config name is not
        // "-2".
        if(damage < Mathf.Infinity && Game.TrueLevelManager.currentLevel != null && Game.TrueLevelManager.currentLevel.getConfig().name != "-2" && !Game.TrueLevelManager.isEndlessLevel)
        {
            // With config.coins 10, a name ending in "z" pays 10 and any other ending pays 20.
            int baseReward = getGameObject.name[getGameObject.name.Length - 1].ToString() == DEFAULT_AIRCRAFT_POSTFIX ? config.coins : config.coins * SUPER_AIRCRAFT_REWARD_MULTIPLIER;
            Game.playerScores.levelCoinsRewards += baseReward;
            Game.playerCoins.add(baseReward);
            Game.ui.hud.hudCoins.display(Camera.main.WorldToViewportPoint(transform.position), 0, baseReward);
        }

        if (_smokeParticles != null)
            GameObject.Destroy(_smokeParticles);
    }

    public virtual void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
    {
        if (Game.playerBase.isDead)
            return;
        // Non-positive damage and hits on an already dead plane are ignored, so death routines run
        // only once.
        if(damage <= 0 || hp <= 0)
        {
            return;
        }

        bool destroyedByOneHit = false;

        // Integer Random.Range excludes the max, so friendly planes pick ded1 or ded2 and others
        // pick ded1 to ded4.
        int destrType = (config != null && config.isFriendly) ? 3 : 5;
        string destrAnim = "ded" + Random.Range(1, destrType);

        // A one-hit kill means hp was still at the full (rounded) maximum, a weapon was given, and
        // the damage covers all of it.
        if (Mathf.RoundToInt(hp) == maxHp.IntValue && sourceWeapon != null && damage >= hp)
        {
            destroyedByOneHit = true;
        }

        hp -= damage;

        if (hp <= 0)
        {
            DeathRoutines(damage);

            Game.sound.PlaySound(TapSfxType.EnemyKill);

            if (!string.IsNullOrEmpty(destrAnim))
            {
                animator.SetTrigger(destrAnim);
            }

            // A one-hit kill with an explosion particle spawns the explosion and destroys both the
            // source and the plane, bypassing the death animation wait in Move. A
            // MagneticProjectile source returns first, leaving the plane to play its death
            // animation.
            if (destroyedByOneHit && !string.IsNullOrEmpty(sourceWeapon.explosionParticle))
            {
                if (source != null && source.GetType() == typeof(MagneticProjectile))
                    return;
                GameObject _explosionObj = ParticlesFactory.CreateParticles(sourceWeapon.explosionParticle);
                _explosionObj.transform.position = transform.position;

                StopAllCoroutines();
                if (source != null)
                {
                    Destroy((source as GameObject));
                }
                Destroy(gameObject);
            }
        }
        else
        {
            // The hit animation plays for any weapon not named minigun (case-insensitive), and the
            // hit sound plays only when the source is exactly a Projectile.
            if(sourceWeapon != null && sourceWeapon.getName().ToLower() != "minigun")
            {
                string hit = "HitIn";

                animator.SetTrigger(hit);

                if (source != null && source.GetType() == typeof(Projectile))
                {
                    Game.sound.PlaySound(TapSfxType.EnemyHit);
                }
                
            }

            // Smoke is created once, on the first non-lethal hit, under _smokeParticlesRoot or the
            // plane itself, and DeathRoutines removes it.
            if (_smokeParticles == null)
            {
                _smokeParticles = ParticlesFactory.CreateParticles(_smokeParticlesName);
                _smokeParticles.transform.SetParent(_smokeParticlesRoot == null ? transform : _smokeParticlesRoot);
                _smokeParticles.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Unity's overloaded equality reports a destroyed component as null, so these getters return
    /// null after destruction instead of throwing.
    /// </summary>
    public Transform getTransform { get { return ((this) == null) ? null : transform;  } }

    public GameObject getGameObject { get { return ((this) == null) ? null : gameObject; } }

    public Collider2D getCollider { get { return GetComponent<Collider2D>(); } }
    #endregion

    #region IModPropertyHolder
    public ModProperty GetModProperty(ModStats stat)
    {
        return _modPropertyHolder.GetModProperty(stat);
    }

    protected void OnDestroy()
    {
        // Removing the plane from both lists keeps the group's all-invisible speed check in
        // AircraftRegular.Move consistent.
        if(group != null)
        {
            if (group.Planes.Contains(this))
                group.Planes.Remove(this);
            if (group.Invisible.Contains(this))
                group.Invisible.Remove(this);
        }

        if (Destroyed != null)
            Destroyed(this);

        if (textHp != null)
        {
            Destroy(textHp.gameObject);
            textHp = null;
        }
    }
    #endregion

    /// <summary>
    /// Changes only the base value; speed modifiers still apply on top of it.
    /// </summary>
    public void UpdateBaseMoveSpeed(float ms)
    {
        speed.BaseValue = ms;
    }

    public void Rearm()
    {
        holdAircraftFire = false;
    }

    public void Disarm()
    {
        holdAircraftFire = true;
    }

    public virtual void Move()
    {
        Debug.Log("Move:");
    }

    public virtual void DestroyWithAnimation()
    {
        Debug.Log("DestroyWithAnimation:");
    }

    public virtual void DestroyInstant()
    {
        Debug.Log("DestroyInstant:");
    }
}
