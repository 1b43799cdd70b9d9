/*
 * Runs a walkthrough that moves a marker prefab across three UI targets, from the main screen's
 * armory button to the first modifier's add button on the upgrade screen. Progress lives in
 * PlayerPrefs: once HAS_ACHIEVED_FIRST_UPGRADE is set the handlers are not wired again, and once
 * IS_UPGRADE_HINT_SHOWN is also set the window destroys itself. Game.DataLoaded triggers the start
 * checks, and Update moves the marker as screens become visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowUITutorial : UIWindow
{
	[SerializeField]
	private Button _skipButton;

	[SerializeField]
	private GameObject _tip0;

	[SerializeField]
	private GameObject _levelMarkerPrefab;

	[SerializeField]
	private GameObject firstLevelLabelPrefab;

	private GameObject levelmarker;

	private GameObject firstLevelLabel;

	private GameObject firstLevelmarker;

	private List<Transform> states;

	private int currentHolderIdx;

	private bool isDataLoaded;

	private bool levelMarkerSpike;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		Game.DataLoaded += delegate
		{
			isDataLoaded = true;
		};
		// PlayerPrefs.GetInt reads 0 for an unset key, so a fresh install wires the skip button
		// and both DataLoaded checks.
		if (PlayerPrefs.GetInt("HAS_ACHIEVED_FIRST_UPGRADE") == 0)
		{
			_skipButton.onClick.AddListener(onSkipClick);
			Game.DataLoaded += checkUITutorialCompletion;
			Game.DataLoaded += showFirstLevelMarker;
		}
		else if (PlayerPrefs.GetInt("IS_UPGRADE_HINT_SHOWN") == 1)
		{
			UnityEngine.Object.Destroy(content.gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void disableFirstLevelMarker(ILevel levelParam)
	{
		if (firstLevelmarker != null && levelParam.getConfig().number >= 1)
		{
			UnityEngine.Object.Destroy(firstLevelmarker);
		}
	}

	private void showFirstLevelMarker()
	{
		// Before the second level is reached, the map's first level gets a marker with a label 70
		// units below, removed when any level numbered 1 or higher ends.
		if (Game.data.nextLevelIndex < 2)
		{
			firstLevelmarker = UnityEngine.Object.Instantiate(_levelMarkerPrefab, Game.ui.map.getChapterContrainer().GetChild(0));
			firstLevelLabel = UnityEngine.Object.Instantiate(firstLevelLabelPrefab, firstLevelmarker.transform);
			firstLevelLabel.GetComponent<RectTransform>().anchoredPosition = new Vector2(firstLevelLabel.GetComponent<RectTransform>().anchoredPosition.x, -70f);
			Game.TrueLevelManager.OnLevelEnd += delegate(ILevel level, List<IQuestObjective> results, RewardLevelData rewards)
			{
				disableFirstLevelMarker(level);
			};
		}
	}

	private void checkUITutorialCompletion()
	{
		// Past level index 2 the walkthrough starts at once; otherwise checkNextStep waits for
		// level 2 to end, and its states == null test prevents a second start.
		if (Game.data.nextLevelIndex > 2)
		{
			StartTutorial();
		}
		else
		{
			Game.TrueLevelManager.OnLevelEnd += checkNextStep;
		}
	}

	private void StartTutorial()
	{
		Show();
		initStates();
		moveLevelMarker();
		levelmarker.GetComponent<RectTransform>().anchoredPosition = new Vector2(levelmarker.GetComponent<RectTransform>().anchoredPosition.x, 50f);
	}

	private void initStates()
	{
		if (states == null)
		{
			// Built once, in walkthrough order: armory button, first rocket entry in the armory,
			// first modifier's add button.
			states = new List<Transform>
			{
				Game.ui.main.armoryButton,
				Game.ui.armory.rocketContainer.GetChild(0),
				Game.ui.armoryUpgrade.modificatorContainer.GetChild(0).GetComponent<UIModificator>().Add.transform
			};
		}
	}

	private void checkNextStep(ILevel level, List<IQuestObjective> questResults, RewardLevelData rewardLevelData)
	{
		if (level.getConfig().number == 2 && PlayerPrefs.GetInt("HAS_ACHIEVED_FIRST_UPGRADE") != 1 && states == null)
		{
			StartTutorial();
		}
	}

	private void moveLevelMarker()
	{
		if (levelmarker == null)
		{
			levelmarker = UnityEngine.Object.Instantiate(_levelMarkerPrefab, states[currentHolderIdx]);
		}
		else
		{
			levelmarker.transform.SetParent(states[currentHolderIdx], worldPositionStays: false);
		}
		// The index is clamped to the last target: with three targets, a move from index 2 leaves
		// it at 2.
		currentHolderIdx++;
		if (currentHolderIdx >= states.Count)
		{
			currentHolderIdx = states.Count - 1;
		}
	}

	private void onSkipClick()
	{
		_skipButton.gameObject.SetActive(value: false);
	}

	private void finishUITutorial()
	{
		UnityEngine.Object.Destroy(levelmarker);
		PlayerPrefs.SetInt("HAS_ACHIEVED_FIRST_UPGRADE", 1);
	}

	private void resetMarker()
	{
		currentHolderIdx = 0;
		moveLevelMarker();
	}

	protected override void Update()
	{
		if (PlayerPrefs.GetInt("IS_UPGRADE_HINT_SHOWN") != 1)
		{
			if (isDataLoaded)
			{
				// Any regular weapon with at least one upgrade ends the walkthrough.
				for (int i = 0; i < Game.ActiveEquipment.regularWeapons.Count; i++)
				{
					if (Game.ActiveEquipment.regularWeapons[i].getUpgradeController().upgrades.Count > 0)
					{
						finishUITutorial();
						return;
					}
				}
			}
			if (states != null && currentHolderIdx >= states.Count)
			{
				return;
			}
			base.Update();
			if (levelmarker == null)
			{
				return;
			}
			if (isDataLoaded)
			{
				// While the map is visible the marker returns to the first target on frames when
				// the flag is clear; any other frame clears the flag.
				if (Game.ui.map.isVisible && !levelMarkerSpike)
				{
					resetMarker();
					levelMarkerSpike = true;
				}
				else
				{
					levelMarkerSpike = false;
				}
			}
			// With the armory open the marker moves one target on, unless it already sits on the
			// next target or only the last remains.
			if (Game.ui.armory.isVisible && levelmarker.transform.parent != states[currentHolderIdx] && currentHolderIdx < states.Count - 1)
			{
				moveLevelMarker();
				levelmarker.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
			if (Game.ui.armoryUpgrade.isVisible && Game.ui.armoryUpgrade.transform != states[currentHolderIdx - 1] && currentHolderIdx < states.Count && levelmarker.transform.parent != states[currentHolderIdx])
			{
				moveLevelMarker();
				levelmarker.GetComponent<RectTransform>().anchoredPosition = new Vector2(levelmarker.GetComponent<RectTransform>().anchoredPosition.x, -30f);
			}
			if (Game.ui.main.isVisible && _tip0 != null && !_tip0.activeSelf)
			{
				_tip0.SetActive(value: true);
			}
			if (!Game.ui.main.isVisible && _tip0 != null && _tip0.activeSelf)
			{
				_tip0.SetActive(value: false);
			}
			// The main-screen tip is destroyed once the armory is open and the marker has been
			// placed on the rocket entry.
			if (Game.ui.armory.isVisible && currentHolderIdx == 2 && _tip0 != null && _tip0.activeSelf)
			{
				UnityEngine.Object.Destroy(_tip0);
			}
		}
		else
		{
			if (!isDataLoaded)
			{
				return;
			}
			// In hint mode the marker steps from the armory button to the rocket entry when the
			// armory opens.
			if (Game.ui.armory.isVisible && currentHolderIdx == 1)
			{
				moveLevelMarker();
				levelmarker.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
			if (Game.ui.map.isVisible && !levelMarkerSpike && !Game.ui.armory.isVisible && !Game.ui.armoryUpgrade.isVisible)
			{
				resetMarker();
				levelMarkerSpike = true;
			}
			else if (!Game.ui.map.isVisible || Game.ui.armory.isVisible || Game.ui.armoryUpgrade.isVisible)
			{
				// Cleared only once the map is covered or hidden, so the marker is reset once each
				// time the map is back on top.
				levelMarkerSpike = false;
			}
			if (Game.ui.armoryUpgrade.isVisible)
			{
				finishUITutorial();
				UnityEngine.Object.Destroy(content.gameObject);
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	public void showUpgradeHint()
	{
		currentHolderIdx = 0;
		initStates();
		moveLevelMarker();
	}
}
