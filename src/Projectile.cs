/*
 * Base projectile that flies straight toward a target point and detonates once it has passed it.
 * Detonation damages every damage receiver within the weapon's damage radius of the target that
 * does not share its tag, with damage scaled by distance. It then raises Detonate, may deploy a
 * debuff cloud, updates combo and hit-streak stats for basic rockets, and destroys itself.
 * Subclasses reuse CheckCombos and the weapon and target fields with their own timing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public WeaponType weaponType;
	public IWeapon weapon { get; protected set; }
	public ProjectileDelegate Detonate;
	public BaseCloud cloudToDeploy;

	protected BaseCloud _deployedCloud;
	protected float _speed = 12f;
	protected Vector3 _from;
	protected Vector3 _to;
	protected Vector3 _direction;

	protected GameObject _spawnedCircle;
	[SerializeField] private ParticleSystem _destructionParticles;


	protected Color[] _colors = new Color[] {new Color(1f, 0f, 0f, 0.35f), new Color(1f, 0.92f, 0.016f, 0.35f), new Color(0.5f, 0.5f, 0.5f, 0.35f) };
	protected List<GameObject> gos = new List<GameObject>();

	public virtual void Init(Vector3 from, Vector3 to, ProjectileWeapon weaponParam)
	{
		weapon = weaponParam;

		_from = from;
		_to = to;
		_direction = ((Vector2)to - (Vector2)from).normalized;
		transform.right = _direction;

		// With no weapon, the default speed of 12 and the current tag are kept, and Update then
		// never moves the projectile.
		if (weaponParam == null)
		{
			return;
		}
		_speed = weaponParam.speed;
		tag = weaponParam.owner.tag;
	}

	protected void CheckCombos(Collider2D[] hits)
	{
		int killCount = 0;
		int totalCoins = 0;

		foreach (var hit in hits)
		{
			if (hit == null)continue;

			var enemy = hit.GetComponent<BaseAircraft>();
			// This runs after damage is dealt, so hp at or below zero marks an aircraft killed by
			// this hit. For example, three kills worth 10 coins each give killCount 3 and
			// totalCoins 30, which counts as a combo.
			if (enemy != null && enemy.hp <= 0)
			{
				killCount++;
				totalCoins += enemy.config.coins;
			}
		}

		if (killCount > 1)
		{
			switch (weapon.statisticsGroup)
			{
				case "regular":
					Game.QuestManager.UpdateQuests(new QuestConfig() { questType = QuestType.MakeComboKills, numericQParam = 1 });
					Game.ui.hud.HudComboKills.display(Camera.main.WorldToViewportPoint(transform.position), killCount, totalCoins);
					if (!Game.TrueLevelManager.isEndlessLevel)
					{
						Game.data.comboHits++;
						Game.playerScores.addComboScores(killCount);
					}else
					{
						Game.data.comboKillsEndless++;
						Game.playerEndlessScores.addComboScores(killCount);
					}
					break;
				case "special":
					Game.data.specialComboHits++;
					break;
			}
		}
	}

	protected void checkHitSequence(Collider2D[] hits)
	{
		if (tag != "Player") return;

		bool isHit = false;

		foreach (var hit in hits)
		{
			if (!hit.CompareTag(tag) || hits.Length == 0)
			{
				isHit = true;
				break;
			}
		}

		// If no collider with a different tag was hit, the player's hit streak is reset.
		if (!isHit)
		{
			Game.playerScores.hitsInARow = 0;
			Game.QuestManager.UpdateQuests(new QuestConfig() { questType = QuestType.DontMissAnyShot });
			return;
		}

		if (!Game.TrueLevelManager.isEndlessLevel)
		{
			Game.data.hits++;
			Game.playerScores.addLevelScores(Config<BonusConfigs>.instance.singleHitScore);
			Game.playerScores.addScoresInARow();
			Game.QuestManager.UpdateQuests(new QuestConfig() { questType = QuestType.MakeHitsInARow, numericQParam = Game.playerScores.hitsInARow });
			// The popup shows at streaks of 5, 10, 15 and so on.
			if (Game.playerScores.hitsInARow >= 3 && Game.playerScores.hitsInARow % 5 == 0)
			{
				Game.ui.hud.HudHintsInARow.display(Camera.main.WorldToViewportPoint(transform.position), 0, 0);
			}
		}else
		{
			Game.playerEndlessScores.addLevelScores(Config<BonusConfigs>.instance.singleHitScore);
			Game.data.hitsEndless++;
		}
	}

	protected virtual void Update()
	{
		if(Game.pause) return;

		if (weapon == null)
		{
			return;
		}

		transform.position += _direction * _speed * Time.deltaTime * Game.speed;
		// A positive dot product means the target still lies ahead. Once the projectile has passed
		// it, even by overshooting within one frame, the explosion is resolved at the target point
		// rather than at the current position.
		var dirToPoint = (_to - transform.position).normalized;
		var dot = Vector3.Dot(_direction, dirToPoint);

		if (dot > 0)
			return;

		var targets = new List<IDamageReceiver>();
		var hits = Physics2D.OverlapCircleAll(_to, weapon.getDamageRadius());

		foreach (var hit in hits)
		{
			if (hit.CompareTag(tag)) continue;
			var circle = hit.GetComponent<CircleCollider2D>();
			var damageReceiver = hit.GetComponent<IDamageReceiver>();

			if (damageReceiver != null)
			{
				// Distance is measured to the edge of the receiver's circle: a centre 3 units away
				// with radius 0.5 gives 2.5 for the falloff in getDamage.
				float distance = Vector2.Distance(_to, hit.transform.position) - circle.radius;

				var calculatedDamage = weapon.getDamage(distance);

				damageReceiver.ReceiveDamage(weapon, this, calculatedDamage);

				targets.Add(damageReceiver);
			}
		}

		if (Detonate != null)
		{
			Detonate(this, targets);
		}

		if (cloudToDeploy != null)
		{
			_deployedCloud = Instantiate(cloudToDeploy) as BaseCloud;
			// Registering the cloud lets the weapon's Clean destroy it along with its projectiles.
			weapon.addForClean(_deployedCloud.gameObject);
			_deployedCloud.transform.position = _to;

			_deployedCloud.Init(new List<Upgrade>()
			{
				new Upgrade()
				{
					// The effect is applied as a negative multiplier: strength 0.3 gives Multiply
					// -0.3 and a name of the form "<stat> to -0.3".
					name = weapon.targetStat + " to " + (-weapon.getEffectStrength()),
					upgradeNameId = "id_" + weapon.targetStat + "_to_" + (-weapon.getEffectStrength()),
					duration = weapon.getEffectDuration(),
					damagePerSecond = weapon.getDamagePerSecond(),
					MaxStackCount = 1,
					particlesOnAdd = weapon.getParticlesOnEffect(),
					AllowRemove = true,
					ModificatorList = new List<ModModificator>()
						{
							new ModModificator()
							{
								name = weapon.targetStat + " to " + (-weapon.getEffectStrength()),
								Multiply = -weapon.getEffectStrength(),
								Property = weapon.targetStat,
							}
						}
				},
			});

			_deployedCloud.Deploy(targets, weapon);
		}

		// Combo and streak tracking apply only to basic rockets, and not on the level named "-2".
		if (weapon.getWeaponType() == WeaponType.Rocket0 && Game.TrueLevelManager.currentLevel != null && Game.TrueLevelManager.currentLevel.getConfig().name != "-2")
		{
			CheckCombos(hits);
			checkHitSequence(hits);
		}

		Instantiate(_destructionParticles, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		// Removes the helper objects tied to this projectile when it is destroyed.
		Destroy(_spawnedCircle);
		foreach (var go in gos)
		{
			Destroy(go);
		}
	}
}
