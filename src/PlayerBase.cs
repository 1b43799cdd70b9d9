/*
 * Drives the player's base turret: it takes taps and turns them into shots, aid-box pickups and
 * heals, and it tracks hit points, smoke effects, the low-HP alarm and death. Init must run first;
 * it subscribes to weapon changes and registers maxHp in the mod holder, and Refresh then sets HP
 * and shows the object. Each frame, Update reads one touch. It first heals from aid boxes under
 * the finger and only fires when none was touched. Shots of regular and EMP weapons go through the
 * RotateAndShoot coroutine, and _coroutineStarted keeps it to one at a time. ReceiveDamage and
 * ApplyHeal share the same HP, smoke and alarm updates, and lethal damage leads to DeathRoutine's
 * popups.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class PlayerBase : MonoBehaviour, IModPropertyHolder, IDamageReceiver
{
    [SerializeField]
    private Transform _touchParticles;

    [SerializeField]
    private Transform _destructionParticles;

    [SerializeField]
    private Transform _rYawTurretStructure;

    [SerializeField]
    private Transform _leftGun;

    [SerializeField]
    private Transform _rightGun;

    public Transform leftGun => _leftGun;
    public Transform rightGun => _rightGun;

    [SerializeField]
    private ParticleSystem _leftShootSmoke;

    [SerializeField]
    private ParticleSystem _rightShootSmoke;

    [SerializeField]
    private GameObject _firstSmoke;

    [SerializeField]
    private GameObject _secondSmoke;

    [SerializeField]
    private AnimationCurve _yawCurve;

    public const int MAX_HP_BASE_VALUE = 100;

    public const int ALARM_THRESHOLD = 20;

    public const int FIRST_SMOKE_HP = 50;

    public const int SECOND_SMOKE_HP = 30;

    public const int FIRST_BOSS_THRESHOLD = 20;

    public const float TOWER_ROTATION_PERIOD = 0.3f;

	public UpgradeController upgradeController { get; private set; }

	public Text _hpDropText;
	public Image _hpDrop;
	public Image _hpBar;

	public bool isFedor = false;
	public bool dieMotherfucker = false;

	public bool instaWin;

	private int _hp;

	private IWeapon _currentWeapon;

	private bool _spikeLeft;

	private bool _coroutineStarted;

	/// <summary>
	/// True only from 1 to 20 HP, so the alarm stops once the base reaches 0.
	/// </summary>
	public bool isAlmostDestroyed => _hp <= ALARM_THRESHOLD && _hp > 0;

	public IWeapon currentWeapon => _currentWeapon;

	public bool isDead => _hp <= 0;

    public int hp => _hp;
    public float hpPrecentage
    {
        get
        {
            // Uses the modified maxHp.Value, so upgrades change the ratio even when HP is the
            // same.
            return (float)_hp / maxHp.Value;
        }
    }

    public string statisticsGroup => "player_base";
    public IAircraft getAircraft => null;
    public bool isAffectedByShield = false;

    protected ModPropertyHolder _modPropertyHolder = new ModPropertyHolder();
    
    protected List<ModModificator> _baseMods = new List<ModModificator>();

    public ModProperty maxHp = new ModProperty(false);
    public ModProperty damageReduce = new ModProperty(false);

    public void Init()
	{
        tag = "Player";
        Input.multiTouchEnabled = false;
        UIWeaponSlot.onChangeWeapon += OnChangeWeapon;

        // maxHp is registered under HitPoints before its base value is set, so UpgradeController
        // sees the holder with the property already present.
        _modPropertyHolder.RegisterProperty(ModStats.HitPoints, maxHp);
        maxHp.BaseValue = MAX_HP_BASE_VALUE;

        upgradeController = new UpgradeController("player_base", _modPropertyHolder);

		// The base stays hidden until Refresh activates it.
		Hide();
	}

    /// <summary>
    /// Signed shortest turn from angle1 to angle2, in the range -180 to 180. C# % keeps the
    /// dividend's sign, hence the second correction: 350 to 10 gives (-160 % 360) - 180 = -340,
    /// then +360 = 20.
    /// </summary>
    public static float AngleDifference(float angle1, float angle2)
    {
        float diff = (angle2 - angle1 + 180) % 360 - 180;
        return diff < -180 ? diff + 360 : diff;
    }

    public IEnumerator RotateAndShoot(float time, Vector2 targetPosition, Action<Vector3, Vector2, IDamageReceiver> callback, TapSfxType sfxType)
    {
        // A second tap during a rotation is dropped. Update also checks the flag before it starts
        // a shot.
        if (_coroutineStarted) yield break;
        _coroutineStarted = true;

        // The touch position is used as a vector from the world origin, so the aim is taken
        // relative to (0,0).
        Vector2 normal = targetPosition.normalized;
        float dt = 0;

        //Yaw
        float directionAngle = Vector2.Angle(Vector2.left, normal);
        // Vector2.Angle is unsigned (0 to 180), so targets below the axis are mirrored. Straight
        // down is 90 from left, which becomes 270.
        if (normal.y < 0) directionAngle = 360 - directionAngle;

        float targetAngle = (directionAngle) % 360;

        float yawPosition = _rYawTurretStructure.localEulerAngles.z;
        // The turret turns by the shortest arc from its current z rotation, and the animation
        // curve eases it over time.
        float yawDistance = AngleDifference(yawPosition, targetAngle);

        while (true)
        {
            dt += Time.deltaTime;
            float normalizedTime = dt / time;

            _rYawTurretStructure.localRotation = Quaternion.Euler(0, 0, yawPosition + yawDistance * _yawCurve.Evaluate(normalizedTime));  

            yield return null;
            // The break comes after the yield, so the last frame can pass a normalized time just
            // above 1.
            if (dt > time) break;
        }

        Vector3 explosionPosition;

        // Shots alternate between the two guns, and the explosion starts at the gun that fired.
        if (_spikeLeft)
        {
            explosionPosition = leftGun.position;
            _leftShootSmoke.Play();
            _spikeLeft = false;
        }
        else
        {
            explosionPosition = rightGun.position;
            _rightShootSmoke.Play();
            _spikeLeft = true;
        }
        Game.sound.PlaySound(sfxType, 1f);
        callback?.Invoke(explosionPosition, targetPosition, null);

        // If StopAllCoroutines ends the coroutine before this line, the flag stays true. Refresh
        // clears it for that reason.
        _coroutineStarted = false;
    }

    /// <summary>
    /// HP is truncated to an int. The smokes are re-evaluated for the new value, and the session
    /// kill count is reset.
    /// </summary>
    public void Refresh(float initialPlayerBaseHp)
    {
        Game.playerScores.kills = 0;
        _hp = (int)initialPlayerBaseHp;

        StopAllCoroutines();
        _coroutineStarted = false;

        Game.sound.StopHpAlarm();
        checkSmokes();
        gameObject.SetActive(true);
    }

    public void Hide() => gameObject.SetActive(false);

	private void Update()
	{
        if (Game.pause) return;

        bool isTouch = Game.playerInput.IsTouch(out Vector2 touchPos);
        bool cancel = false;
        int healed = 0;
        if (isTouch)
        {
            // Aid boxes count within 0.5 world units of the touch.
            Collider2D[] colliders = Physics2D.OverlapCircleAll(touchPos, 0.5f);

            foreach (var collider in colliders)
            {
                Projectile projectile = collider.GetComponent<Projectile>();
                if (projectile != null && projectile.weapon.GetType() == typeof(AidBoxWeapon))
                {
                    // Touching any aid box uses up the tap even while it is cooling down, so no
                    // shot is fired.
                    cancel = true;
                    float coolDown = projectile.weapon.getCooldown01();
                    
                    if (coolDown <= 0)
                    {
                        // Heals only when the box's cooldown has finished, and adds up the HP
                        // actually gained for a single HUD popup.
                        healed += ApplyHeal(projectile.weapon.getDamage(0));

                        Destroy(collider.gameObject);
                    }
                }
            }

            
        }
        if (healed != 0)
        {
            Game.ui.hud.ShowHP(healed);
        }

        // Firing needs a weapon from the slot UI, weapon availability and a current level.
        if (_currentWeapon != null && _currentWeapon.isAvailable() && Game.TrueLevelManager.currentLevel != null)
        {
            if (isTouch && !cancel && !_coroutineStarted)
            {
                Instantiate(_touchParticles, touchPos, Quaternion.identity);
                Game.QuestManager.UpdateQuests(new QuestConfig{questType = QuestType.DontUseConcreteWeapon,
                    stringQParam = _currentWeapon.getName()});

                if (_currentWeapon.statisticsGroup == "regular")
                {
                    StartCoroutine(RotateAndShoot(TOWER_ROTATION_PERIOD, touchPos, _currentWeapon.Fire, TapSfxType.RocketLaunch));
                    if (!Game.TrueLevelManager.isEndlessLevel)
                    {
                        Game.data.shots++;
                    }
                    else
                    {
                        Game.data.shotsEndless++;
                    }
                }
                else if (_currentWeapon.statisticsGroup == "special")
                {
                    if (_currentWeapon.getWeaponType() == WeaponType.EMP)
                    {
                        StartCoroutine(RotateAndShoot(TOWER_ROTATION_PERIOD, touchPos, _currentWeapon.Fire, TapSfxType.EMP));
                    }
                    else
                    {
                        // Special weapons other than EMP fire at once from the base position,
                        // without turning the turret.
                        _currentWeapon.Fire(transform.position, touchPos, null);
                    }
                    // EMP and other special shots count together; regular shots are split by level
                    // mode.
                    Game.data.specialShots++;
                }
            }

            // This trigger runs once. It clears isFedor so that 90 damage applies, and leaves
            // isFedor set afterwards whatever it was before.
            if (dieMotherfucker)
            {
                dieMotherfucker = false;
                isFedor = false;
                ReceiveDamage(null, null, 90f);
                isFedor = true;
            }
        }
    }

    private void OnChangeWeapon(IWeapon weapon) => _currentWeapon = weapon;

    public void checkSmokes()
    {
        // The thresholds stack: at 40 HP only the first smoke shows, and at 30 or less both show.
        _firstSmoke.SetActive(_hp <= FIRST_SMOKE_HP);
        _secondSmoke.SetActive(_hp <= SECOND_SMOKE_HP);
    }

    public void ReceiveDamage(IWeapon sourceWeapon, object source, float damage)
	{
        if (isFedor) return;

        // A dead base ignores further hits, so DeathRoutine runs only once per life.
        if (_hp <= 0)
        {
            return;
        }

		if (isAffectedByShield)
        {
            // damageReduce is a fraction. With 0.25, a hit of 40 becomes 30.
            damage *= 1 - damageReduce.Value;
        }

        // With godmode set, this addition cancels the subtraction below, so HP does not change but
        // the side effects still run.
        if (Dominic.godmode)
        {
            _hp += Mathf.FloorToInt(damage);
        }
		// Damage is floored, so a hit of 10.9 removes 10 HP.
		_hp -= Mathf.FloorToInt(damage);
        checkSmokes();
        Game.QuestManager.UpdateQuests(new QuestConfig{questType = QuestType.MinHealth,
            numericQParam = _hp});

        if (isAlmostDestroyed)
        {
            Game.sound.PlayHpAlarm();
			Game.ui.hud.switchLowHPBorders(true);
		}
        else
        {
            Game.sound.StopHpAlarm();
			Game.ui.hud.switchLowHPBorders(false);
		}

		if (_hp <= 0)
		{
			// Overkill is clamped so that HP never shows as negative.
			_hp = 0;
            DeathRoutine();
        }
        Game.ui.hud.landscapePanel.UpdateHP();
    }

    public Transform getTransform => transform;

    public GameObject getGameObject => gameObject;

    public Collider2D getCollider => GetComponent<Collider2D>();

    private void DeathRoutine()
    {
        Debug.Log("DEATH START!!");
        Game.sound.StopHpAlarm();
        Game.sound.PlayLooseMusic();

        // Instantiate still works after the base is deactivated. The destruction effect appears at
        // the world origin, not at the base.
        gameObject.SetActive(false);
        Instantiate(_destructionParticles, Vector3.zero, Quaternion.identity);

        // A life is taken only in normal levels, and not while the pause popup is open.
        if (!Game.ui.pausePopup.isVisible && !Game.TrueLevelManager.wasEndlessLevel)
        {
            Game.player.RemoveLife();
        }
        Game.ShakeScreen(() => {
            if (!Game.TrueLevelManager.wasEndlessLevel)
            {
                PlayerPrefs.SetInt("LAST_LEVEL_LOST", 1);
                if (Game.data.lives >= 1)
                {
                    List<TipConfig> tips = Game.ActiveEquipment.tipsConfig.tipConfigs;
				    // Random.Range on ints excludes the upper bound, so any tip index is valid. An
				    // empty tip list would throw here.
				    string tip = STRING.Get(tips[UnityEngine.Random.Range(0, tips.Count)].tip);
                    if (!Game.ui.pausePopup.isVisible)
                    {
                        Game.ui.losePopup.Show(tip, null);
                    }
                }
                else
                {
                    if (!Game.ui.pausePopup.isVisible)
                    {
                        Game.ui.fatalityPopup.Show( STRING.Get(StringIDs.level_failed.ToString()), STRING.Get(StringIDs.one_life_lost.ToString()), () => { Game.ui.refillLivesPopup.Show(null); }, () => { Game.TrueLevelManager.ToMainScreen(); }, null);
                    }
                }
            }
            else
            {
                // Endless runs add this run's score to the total and record a new high score only
                // when strictly greater.
                Game.data.totalScoreEndless = (int)Game.data.totalScoreEndless + Game.playerEndlessScores.levelScores;
                if (Game.playerEndlessScores.levelScores > (int)Game.data.highScoreEndless)
                {
                    Game.playerEndlessScores.isNewHighScore = true;
                    Game.data.highScoreEndless = Game.playerEndlessScores.levelScores;
                }
                
                Game.ui.popupEndlessLevelInfo.Show(() =>
                {
                    // Continuing from the endless info popup restarts with the last entry in the
                    // level list.
                    Game.TrueLevelManager.InitLevel(Config<LevelsConfig>.instance.levels[Config<LevelsConfig>.instance.levels.Length - 1]);
                }, null, true);
            }
        });

        Game.SaveProgress();
    }

    /// <summary>
    /// Returns the HP actually gained after capping at maxHp.IntValue. With 90 of 100 HP, a heal of
    /// 25 gives 100 and returns 10. Returns 0 when dead or when isFedor is set.
    /// </summary>
    public int ApplyHeal(float damage)
    {
        if (isFedor) return 0;
        if (_hp <= 0)
        {
            return 0;
        }

        int oldHp = _hp;
        int newHp = Mathf.Min(maxHp.IntValue, _hp + Mathf.FloorToInt(damage));
        _hp = newHp;

        checkSmokes();
        Game.ui.hud.landscapePanel.UpdateHP();

        if (isAlmostDestroyed)
        {
            Game.sound.PlayHpAlarm();
            Game.ui.hud.switchLowHPBorders(true);
        } else
        {
            Game.sound.StopHpAlarm();
            Game.ui.hud.switchLowHPBorders(false);
        }

        return (newHp) - (oldHp);
    }

    public void IncrementKills()
    {
        if (!Game.TrueLevelManager.isEndlessLevel)
        {
            Game.data.kills++;
            Game.playerScores.kills++;
            Game.ui.hud.UpdateScores();
            // data.kills has just been incremented as well, so this raises it to the session count
            // if it was lower.
            if (Game.playerScores.kills > (int)Game.data.kills)
            {
                Game.data.kills = Game.playerScores.kills;
            }
        }
        else
        {
            Game.data.killsEndless++;
            Game.playerEndlessScores.enemiesDestroyed++;
        }
    }

	/// <summary>
	/// Init registers only maxHp here, under HitPoints.
	/// </summary>
	public ModProperty GetModProperty(ModStats stat)
	{
		return _modPropertyHolder.GetModProperty(stat);
	}
}
