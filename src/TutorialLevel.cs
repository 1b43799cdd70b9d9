/*
 * Scripted tutorial level driven by a state machine: Update advances the automatic steps, spawning
 * two tutorial planes and waiting for them to reach position or be destroyed, while incrementState
 * moves past the steps that wait for the player or UI. Spawned planes report back through their
 * Destroyed event, which empties the enemy list that several states watch. It also keeps the first
 * rocket type's ammo topped up and offers world and canvas positions for tutorial pointers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialLevel : ILevel {
	private const string FIRST_AIRCRAFT = "plane1!z";

	private List<IAircraft> _enemies = null;

	private Transform _targetTransform = null;

	private LevelConfig _tutorialConfig;

	private tutorialLevelStates _currentState;

	public  bool         isLevelStarted { 
		get; 
		private set;
	}

	public bool isWon { 
		get; 
		set; 
	}

	public int totalEnemiesSpawned { 
		get;
		private set;
	}

	public int totalEnemiesEliminated { 
		get;
		private set;
	}

	public TutorialLevel() {
		_currentState = tutorialLevelStates.None;
		_tutorialConfig = new LevelConfig()
		{
			name            = "-1",
			upgradePoints   = Config<BonusConfigs>.instance.tutorialUPReward
		};
	}

	/// <summary>
	/// restart calls this; until then the enemy list is null, so the enemy position and spawn paths
	/// need restart first.
	/// </summary>
	public void clear() {
		if (_enemies != null && _enemies.Count != 0) {
			foreach (var e in _enemies) {
				e.Destr();
				MonoBehaviour.Destroy(e.getGameObject);
			}
		}
		_enemies = new List<IAircraft>();

		totalEnemiesSpawned = 0;
		totalEnemiesEliminated = 0;
		isLevelStarted = false;
	}

	public int getCurrentTutorialState() {
		return (int)_currentState;
	}

	public Vector2 getTargetPosition() {
		return _targetTransform.position;
	}

	public Vector2 getUITargetPosition() {
		RectTransform canvasRect = Game.ui.Canvas.GetComponent<RectTransform> ();
		Vector2 viewportPoint    = Camera.main.WorldToViewportPoint (_targetTransform.position);
		// Viewport coordinates (0–1) become canvas offsets from its center: with a 1920-wide
		// canvas, x 0.75 gives 1440 - 960 = 480, and 0.5 gives 0.
		return new Vector2 (viewportPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
	}

	public Vector2 getUIEnemyPosition() {
		if (_enemies.Count == 0) {
			return Vector2.zero;
		}
		RectTransform canvasRect = Game.ui.Canvas.GetComponent<RectTransform> ();
		Vector2 viewportPoint    = Camera.main.WorldToViewportPoint (_enemies[0].getTransform.position + new Vector3(0.2f, 2.4f, 0f));
		return new Vector2 (viewportPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
	}

	public void incrementState() {
		if (_currentState == tutorialLevelStates.Victory) {
			return;
		}
		// Steps to the next enum value in declaration order; Victory is final.
		_currentState = (tutorialLevelStates)((int)_currentState + 1);
	}

	public void restart() {
		clear();

		_currentState = tutorialLevelStates.SpawnFirstEnemy;
		isLevelStarted = true;
	}

	public LevelState state() {
		switch (_currentState) {
		case tutorialLevelStates.Victory:
			return LevelState.Win;
		default:
			return LevelState.InProgress;
		}
	}

	public LevelConfig getConfig() {
		return _tutorialConfig;
	}

	public void Update(float deltaTime) {
		// Refills the first regular weapon's start ammo when empty, so the player cannot run dry.
		if (Game.data.weaponsAmmo.getAmmoByType(WeaponType.Rocket0) == 0) {
			Game.data.weaponsAmmo.AddAmmo(WeaponType.Rocket0, Config<WeaponsConfig>.instance.regular[0].startAmmo);
		}

		if (_currentState == tutorialLevelStates.None) {
			return;
		}

		switch (_currentState) {
			case tutorialLevelStates.SpawnFirstEnemy:
				// No enemy spawns here; the first plane appears at ShowEnemy.
				_currentState = tutorialLevelStates.Intro;
				break;

			case tutorialLevelStates.ShowEnemy:
				SpawnPlane(1);
				_currentState = tutorialLevelStates.WaitForPosition;
				break;

			case tutorialLevelStates.WaitForPosition:
				if (_enemies.Count != 0 && _enemies[0].currentTime > 6.9) {
					// Disabling the aircraft component stops its per-frame updates, holding the
					// plane while the target circle is shown.
					_enemies[0].getBaseAircraft.enabled = false;
					_currentState = tutorialLevelStates.ShowTargetCircle;
				}
				break;

			case tutorialLevelStates.WaitForRocket:
				if (_enemies.Count != 0 && _enemies[0].getBaseAircraft.enabled == false) {
					// Re-enables the held plane; the list empties when OnEnemyDestroy removes it.
					_enemies[0].getBaseAircraft.enabled = true;
				}
				if (_enemies.Count == 0) {
					_currentState = tutorialLevelStates.WaitforSecondEnemy;
				}
				break;

			case tutorialLevelStates.WaitforSecondEnemy:
				break;

			case tutorialLevelStates.SpawnSecondEnemy:
				SpawnPlane(2);
				_currentState = tutorialLevelStates.WaitForDestroy;
				break;

			case tutorialLevelStates.WaitForDestroy:
				if (_enemies.Count == 0) {
					_currentState = tutorialLevelStates.WaitForVictory;
				}
				break;

			case tutorialLevelStates.Intro:
			case tutorialLevelStates.ShowBase:
			case tutorialLevelStates.ShowWeapons:
			case tutorialLevelStates.ShowTargetCircle:
			case tutorialLevelStates.WaitForVictory:
			case tutorialLevelStates.Victory:
				break;

			default:
				Debug.LogError("unknown error");
				break;

		}
	}

	public void OnEnemyDestroy(IAircraft e) {
		// Counts every call, even if the plane was not in the list.
		_enemies.Remove(e);
		++totalEnemiesEliminated;
	}

	private void SpawnPlane(int step) {
		var spline           = SplineFactory.instance.CreateSplineHolder(step == 1 ? 
			"Spline48 - tutorial plane 1" : 
			"Spline49 - tutorial plane 2");
		spline.allowFlip     = false;
		spline.MaxRotation   = 0;
		spline.transform.localRotation = Quaternion.identity;

		var planeToSpawn     = Config<EnemiesConfig>.instance.aircrafts.First(x => x.id == FIRST_AIRCRAFT);
		var plane            = Game.AircraftSpawner.SpawnEnemy(planeToSpawn, planeToSpawn.id, null, spline, step == 1 ? 6.3f : 0f);
		var targetPointOnObj = new GameObject();
		// Each spawn replaces the tracked target point with a new child placed 2.3 units along the
		// plane's local x.
		_targetTransform     = targetPointOnObj.transform;
		_targetTransform.SetParent(plane.getTransform);
		_targetTransform.localPosition = new Vector3 (2.3f, 0f);
		plane.Disarm();
		_enemies.Add(plane);
		// This subscription is how destroyed planes leave the list and raise the eliminated count.
		plane.Destroyed += OnEnemyDestroy;

		++totalEnemiesSpawned;
	}
}
