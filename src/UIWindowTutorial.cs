/*
 * Runs the main tutorial over a TutorialLevel whose tutorial state number picks which of the
 * _states panels is visible, with _prevState holding the one shown. StartTutorial must run first:
 * it shows the window, starts the level and sets _prevState to panel 1, which enableFirstStage
 * reveals. onSkipClick, throttled by a 0.5 s cooldown, moves to the panel matching the current
 * state, handles a few special states and advances the level. Update polls the state to place
 * highlight tints on the enemy and target, switch panels for states 7 and 9, show the final
 * tooltip at 12 and destroy the window at 13.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowTutorial : UIWindow
{
	[SerializeField]
	private Button _skipButton;
	[SerializeField]
	private Button _shootButton;

	[SerializeField]
	private GameObject[] _states;

	[SerializeField]
	private RectTransform _tintEnemyShow;
	[SerializeField]
	private RectTransform _tintTargetShow;

	[SerializeField]
	private UnityEngine.UI.Text _lastTooltip;

	[SerializeField]
	private Text tooltip1;
	[SerializeField]
	private Text tooltip2;
	[SerializeField]
	private Text tooltip3;
	[SerializeField]
	private Text tooltip4;


	private GameObject _prevState;
	private float timeSinceLastTip;
	private const float tipsCooldown = 0.5f;
	private TutorialLevel _tutorialLevel;
	private Vector2 _targetPosition;

	protected override void OnInitialize()
	{
		base.OnInitialize();

		_skipButton.onClick.AddListener(onSkipClick);
		_shootButton.onClick.AddListener(OnShootClick);

		// The first two tip strings are templates whose {0} receives a line break.
		tooltip1.text = string.Format(STRING.Get(StringIDs.tutorial_tip_1.ToString()), "\n");
		tooltip2.text = string.Format(STRING.Get(StringIDs.tutorial_tip_2.ToString()), "\n");
		tooltip3.text = STRING.Get(StringIDs.tutorial_tip_3.ToString());
		tooltip4.text = STRING.Get(StringIDs.tutorial_tip_4.ToString());
	}

	private void OnShootClick()
	{
		StartCoroutine(Game.playerBase.RotateAndShoot(0.3f, _tutorialLevel.getTargetPosition(), Game.playerBase.currentWeapon.Fire, TapSfxType.RocketLaunch));
		_tintTargetShow.gameObject.SetActive(false);
		onSkipClick();
	}

	public virtual void StartTutorial()
	{
		Show();
		Game.TrueLevelManager.InitTutorialLevel();
		Game.sound.PlayMenuMusic();
		_tutorialLevel = (TutorialLevel)Game.TrueLevelManager.currentLevel;
		_prevState = _states[1];
	}

	public void enableFirstStage()
	{
		_prevState.SetActive(true);
	}


	public void onSkipClick()
	{
		if (timeSinceLastTip < tipsCooldown)
		{
			return;
		}

		// The timer resets before the state check, so every accepted tap starts a new cooldown.
		timeSinceLastTip = 0f;
		var currentTipIndex = _tutorialLevel.getCurrentTutorialState();

		// The panel index equals the tutorial state, so states 1 to _states.Length - 1 each show
		// their own panel; other states keep the current one.
		if (currentTipIndex > 0 && currentTipIndex < _states.Length)
		{
			_prevState.SetActive(false);
			_prevState = _states[currentTipIndex];
			_prevState.SetActive(true);
		}

		switch (currentTipIndex)
		{
			case 3:
				_skipButton.gameObject.SetActive(false);
				break;

			case 4:
				// Moves the target highlight onto the level's target position in UI coordinates.
				_targetPosition = _tutorialLevel.getUITargetPosition();
				_tintTargetShow.GetComponent<RectTransform>().anchoredPosition = _targetPosition;
				break;

			case 9:
				_states[5].SetActive(false);
				_skipButton.gameObject.SetActive(false);
				break;

			case 12:
				// Tapping at state 12, after Update has shown the final tooltip, closes and
				// destroys the tutorial.
				_prevState.SetActive(false);
				_skipButton.gameObject.SetActive(false);
				_states[6].SetActive(false);

				Destroy(content.gameObject);
				Destroy(gameObject);
				break;
		}

		_tutorialLevel.incrementState();
	}

	protected override void Update()
	{
		base.Update();
		// The cooldown timer runs even before StartTutorial, so the first tap is accepted once 0.5
		// s have passed since the window started updating.
		timeSinceLastTip += Time.deltaTime;

		if (_tutorialLevel != null)
		{
			// Vector2.zero is taken as no enemy; otherwise the enemy highlight follows the enemy
			// every frame in state 6.
			if (_tutorialLevel.getCurrentTutorialState() == 6 && _tutorialLevel.getUIEnemyPosition() != Vector2.zero)
			{
				_tintEnemyShow.gameObject.SetActive(true);
				_tintEnemyShow.GetComponent<RectTransform>().anchoredPosition = _tutorialLevel.getUIEnemyPosition();
			}

			// In state 7, while the enemy highlight is active, the target highlight tracks the
			// target and panel 4 is shown, repeated every frame.
			if (_tintEnemyShow.gameObject.activeInHierarchy && _tutorialLevel.getCurrentTutorialState() == 7)
			{
				_targetPosition = _tutorialLevel.getUITargetPosition();
				_tintTargetShow.GetComponent<RectTransform>().anchoredPosition = _targetPosition;
				_prevState.SetActive(false);
				_prevState = _states[4];
				_prevState.SetActive(true);
			}

			// Comparing against _prevState makes this switch to panel 5 happen once on entering
			// state 9.
			if (_tutorialLevel.getCurrentTutorialState() == 9 && _prevState != _states[5])
			{
				_prevState.SetActive(false);
				_prevState = _states[5];
				_prevState.SetActive(true);
				_skipButton.gameObject.SetActive(true); //last message always need skipable
				Game.ui.victoryPopup.shiftScoreText();
			}

			// Disabling the animator and forcing alpha 1 keeps the final tooltip fully visible,
			// whatever its animation would do.
			if (_tutorialLevel.getCurrentTutorialState() == 12)
			{
				_states[6].SetActive(true);
				_lastTooltip.GetComponent<Animator>().enabled = false;
				_lastTooltip.GetComponent<CanvasGroup>().alpha = 1;
				_skipButton.gameObject.SetActive(true);
				_lastTooltip.text = STRING.Get(StringIDs.final_tutorial.ToString());
			}

			// Also tears the window down once the level reaches state 13.
			if (_tutorialLevel.getCurrentTutorialState() == 13)
			{
				Destroy(content.gameObject);
				Destroy(gameObject);
			}
		}
	}
}
