/*
 * Runs a scripted tutorial through a numbered state. Update spawns three disarmed enemies on fixed
 * splines, freezes them near the end of their paths, and later unfreezes them and waits until all
 * are destroyed. States that do no work in Update can only advance through incrementState, which
 * moves the enum value up by one and stops at Victory, and only Victory reports a win. The
 * position getters give world and canvas coordinates for pointing the interface at the target
 * marker and the first enemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FreezerTutorialLevel : ILevel
{
	public FreezerTutorialLevel()
	{
		this._currentState = freezerTutorialLevelStates.None;
		this._tutorialConfig = new LevelConfig
		{
			name = "-2"
		};
	}
	public bool isWon { get; set; }

	public bool isLevelStarted { get; private set; }

	public int totalEnemiesSpawned { get; private set; }

	public int totalEnemiesEliminated { get; private set; }

	/// <summary>
	/// Exposes the current step as an int, so callers can compare it against the enum's numeric
	/// values.
	/// </summary>
	public int getCurrentTutorialState()
	{
		return (int)this._currentState;
	}
	public Vector2 getTargetPosition()
	{
		return this._targetTransform.position;
	}
	/// <summary>
	/// Converts the world position to viewport coordinates (0 to 1), then to canvas units measured
	/// from the canvas centre. For example, a viewport x of 0.75 on a canvas 1000 wide gives 750 -
	/// 500 = 250.
	/// </summary>
	public Vector2 getUITargetPosition()
	{
		RectTransform canvasRect = Game.ui.Canvas.GetComponent<RectTransform>();
		Vector2 viewportPoint = Camera.main.WorldToViewportPoint(this._targetTransform.position);
		return new Vector2(viewportPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
	}
	public void restart()
	{
		// clear removes any enemies, and setting SpawnEnemies makes the next Update spawn a new
		// set.
		this.clear();
		this._currentState = freezerTutorialLevelStates.SpawnEnemies;
		this.isLevelStarted = true;
	}
	public void clear()
	{
		if (this._enemies != null && this._enemies.Count != 0)
		{
			foreach (IAircraft iAircraft in this._enemies)
			{
				// Detaching the handlers first keeps the destruction here from running
				// OnEnemyDestroy, so the counts and the list being looped over stay unchanged.
				iAircraft.Destroyed = null;
				iAircraft.Destr();
				UnityEngine.Object.Destroy(iAircraft.getGameObject);
			}
		}
		this._enemies = new List<IAircraft>();
		this.totalEnemiesSpawned = 0;
		this.totalEnemiesEliminated = 0;
	}
	public LevelState state()
	{
		if (this._currentState != freezerTutorialLevelStates.Victory)
		{
			return LevelState.InProgress;
		}
		return LevelState.Win;
	}
	public void incrementState()
	{
		if (this._currentState == freezerTutorialLevelStates.Victory)
		{
			return;
		}
		this._currentState++;
	}
	public LevelConfig getConfig()
	{
		return this._tutorialConfig;
	}
	public void Update(float deltaTime)
	{
		if (this._currentState == freezerTutorialLevelStates.None)
		{
			return;
		}
		switch (this._currentState)
		{
		case freezerTutorialLevelStates.SpawnEnemies:
			// All three planes spawn in a single frame. The loop only ends because SpawnPlane
			// increments totalEnemiesSpawned, which also serves as the step 0, 1 or 2 that picks
			// each spline.
			while (this.totalEnemiesSpawned < 3)
			{
				this.SpawnPlane(this.totalEnemiesSpawned);
			}
			this._currentState = freezerTutorialLevelStates.WaitForPosition;
			break;
		case freezerTutorialLevelStates.WaitForPosition:
		{
			// Once any plane passes 0.96 of its path, the first such plane is stopped. A second
			// one stops all planes, and stoppedCount becomes the enemy count, which ends the wait.
			int stoppedCount = 0;
			using (IEnumerator<IAircraft> enumerator = (from enemy in this._enemies
			where enemy.currentTime > 0.96f
			select enemy).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IAircraft iAircraft = enumerator.Current;
					if (stoppedCount == 0)
					{
						stoppedCount++;
						iAircraft.getBaseAircraft.enabled = false;
					}
					else
					{
						foreach (IAircraft plane in this._enemies)
						{
							stoppedCount = this._enemies.Count;
							plane.getBaseAircraft.enabled = false;
						}
					}
				}
			}
			if (stoppedCount == this._enemies.Count)
			{
				this._currentState = freezerTutorialLevelStates.ShowTargetCircle;
			}
			break;
		}
		case freezerTutorialLevelStates.WaitForRocket:
			// The first enemy's enabled flag is taken as the state of all of them. The state then
			// moves on in this same frame whether or not anything was re-enabled.
			if (!this._enemies[0].getBaseAircraft.enabled)
			{
				foreach (IAircraft plane in this._enemies)
				{
					plane.getBaseAircraft.enabled = true;
				}
			}
			this._currentState = freezerTutorialLevelStates.WaitForDestroy;
			break;
		case freezerTutorialLevelStates.WaitForDestroy:
			// The list shrinks only through OnEnemyDestroy, so this waits until every tutorial
			// plane has raised Destroyed.
			if (this._enemies.Count == 0)
			{
				this._currentState = freezerTutorialLevelStates.WaitForVictory;
			}
			break;
		case freezerTutorialLevelStates.ShowTargetCircle:
		case freezerTutorialLevelStates.WaitForVictory:
		case freezerTutorialLevelStates.Victory:
			break;
		default:
			Debug.LogError("unknown error");
			break;
		}
	}
	/// <summary>
	/// Returns zero when no enemy is left. Otherwise it converts to canvas units as
	/// getUITargetPosition does, from a point 0.2 right of and 2.4 above the first enemy.
	/// </summary>
	public Vector2 getUIEnemyPosition()
	{
		if (this._enemies.Count == 0)
		{
			return Vector2.zero;
		}
		RectTransform canvasRect = Game.ui.Canvas.GetComponent<RectTransform>();
		Vector2 viewportPoint = Camera.main.WorldToViewportPoint(this._enemies[0].getTransform.position + new Vector3(0.2f, 2.4f, 0f));
		return new Vector2(viewportPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
	}
	private void SpawnPlane(int step)
	{
		string name = string.Empty;
		if (step == 0)
		{
			name = "Spline51 - freezer tutorial plane 1";
		}
		else if (step == 1)
		{
			name = "Spline52 - freezer tutorial plane 2";
		}
		else if (step == 2)
		{
			name = "Spline53 - freezer tutorial plane 3";
		}
		SplineHolder splineHolder = SplineFactory.instance.CreateSplineHolder(name);
		splineHolder.allowFlip = false;
		splineHolder.MaxRotation = 0f;
		splineHolder.transform.localRotation = Quaternion.identity;
		// Matches the config id exactly, unlike the prefix matching used by the endless level.
		AircraftConfig config = Config<EnemiesConfig>.instance.aircrafts.First((AircraftConfig x) => x.id == AIRCRAFT);
		IAircraft iAircraft = Game.AircraftSpawner.SpawnEnemy(config, config.id, null, splineHolder, 0f);
		Upgrade upgrade = new Upgrade
		{
			name = "tutorial enemy hp",
			upgradeNameId = "id_tutorial enemy hp",
			duration = 0f,
			MaxStackCount = 1,
			ModificatorList = new List<ModModificator>
			{
				new ModModificator
				{
					name = "hp boost",
					Multiply = 2f,
					Property = ModStats.HitPoints
				}
			}
		};
		// Only the second and third planes get the upgrade that doubles hit points.
		if (step > 0)
		{
			iAircraft.upgradeController.AddUpgrade(upgrade, null);
		}
		// Each call replaces the marker, so after all three spawns it sits 2.3 units along the
		// local x of the third plane.
		this._targetTransform = new GameObject().transform;
		this._targetTransform.SetParent(iAircraft.getTransform);
		this._targetTransform.localPosition = new Vector3(2.3f, 0f);
		iAircraft.Disarm();
		this._enemies.Add(iAircraft);
		iAircraft.Destroyed += this.OnEnemyDestroy;
		this.totalEnemiesSpawned++;
	}
	public void OnEnemyDestroy(IAircraft e)
	{
		this._enemies.Remove(e);
		this.totalEnemiesEliminated++;
	}
	private const string AIRCRAFT = "plane1!z";
	private List<IAircraft> _enemies;
	private Transform _targetTransform;
	private LevelConfig _tutorialConfig;
	private freezerTutorialLevelStates _currentState;
}
