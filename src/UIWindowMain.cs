/*
 * Main menu window that routes its buttons to the shop, armory, profile, settings and endless
 * level, and runs the timed supply bonus. Setup happens on Game.DataLoaded: OnDataLoaded creates a
 * BonusManager and, once, a Counter component. The counter's OnTick writes the countdown text, and
 * its OnFinish re-enables the supply button. Level-end handlers unlock the supply button and
 * highlight the endless button when the player reaches the required levels. Showing the window
 * also shows the map and resources panels, switches to menu music and opens the new-rank popup
 * when a rank was received.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;

public class UIWindowMain : UIWindow {
    [SerializeField]
    private Button _shop;

    [SerializeField]
    private Button _armory;

    [SerializeField]
    private Button _profile;

    [SerializeField]
    private Button _settings;

    [SerializeField]
    private Button _endlessLevel;

    [SerializeField]
    private Button _clearDebug;

	[SerializeField]
    private GameObject bonusShineParticles;

	[SerializeField]
    private GameObject openSupplyButton;


	[SerializeField]
	private GameObject supplyLevelLimitation;

	[SerializeField]
	private GameObject endlessLevelLimitation;

	[SerializeField]
	private GameObject uiParticlesPrefab;

	[SerializeField]
	private GameObject uiHintArrowPrefab;


	[SerializeField]
    private Text nextPrizeTimerText;

    [SerializeField]
    private Text _debugText;

    [SerializeField] 
    private ArmoryHighlighter _armoryHighlighter;

    public RanksButton ranksButton;

    public Text debugText
    {
        get{ return _debugText; }
    }

    private RectTransform contentRectTransform;
    /// <summary>
    /// On iPhone X aspect this sets offsetMin to (120, 0) and offsetMax to (-120, 0), narrowing the
    /// content by 120 on each side.
    /// </summary>
    private readonly Vector2 IPHONE_X_OFFSET = new Vector2(120, 0);

    public Counter bonusCounter {
        get { return _bonusCounter; }
    }

    public Text NextPrizeTimerText {
        get { return nextPrizeTimerText; }
    }


    public Transform armoryButton {
        get { return _armory.transform; }
    }

    public BonusManager bonusManager {
        get { return _bonusManager; }
    }

	public ArmoryHighlighter armoryHighlighter
	{
		get { return _armoryHighlighter; }
	}
    /// <summary>
    /// Set when focus is lost; regaining focus recalculates the bonus timer only after at least one
    /// such loss.
    /// </summary>
    private bool wasMinimized;
    private Counter _bonusCounter;
    private BonusManager _bonusManager;
    private GameObject endlessShining;

    private void OnApplicationFocus(bool hasFocus) {

        if (Manager.Instance.m_initialized)
        {
            // Clears the notification badge on every focus change, once the notifications manager
            // has initialized.
            UTNotifications.Manager.Instance.SetBadge(0);
        }

        if (hasFocus) {

			if (_bonusCounter != null && _bonusManager != null && wasMinimized) {
                // Replaces the counter's remaining time with the wait the bonus manager computes
                // now, after time passed unfocused.
                _bonusCounter.resetRemainingTime(_bonusManager.updateWaitDuration());
            }
        }

        else {
            wasMinimized = true;
            nextPrizeTimerText.text = string.Empty;
        }
    }

    [ContextMenu("refresh")]
    public void Refresh()
    {
        Game.ActiveEquipment.RefreshWeapons();
        // Old and new counts are equal and the third argument is false, unlike the lose popups,
        // which pass one less and true.
        Game.ui.resources.uiLivesPanel.SetLives((int) Game.data.lives, (int) Game.data.lives, false);
    }

    protected override void OnInitialize() {
        base.OnInitialize();

        _shop.onClick.AddListener(OnShopClick);
        _armory.onClick.AddListener(OnArmoryClick);
        _profile.onClick.AddListener(OnProfileClick);
        _settings.onClick.AddListener(OnSettingsClick);
		_endlessLevel.onClick.AddListener(setEndlesslevel);

		_clearDebug.onClick.AddListener(() =>
		{
			_debugText.text = string.Empty;
		});

		// The minimum supply level fills the placeholder of the complete-level message.
		supplyLevelLimitation.GetComponentInChildren<Text>().text = String.Format(STRING.Get(StringIDs.complete_level.ToString()), Config<BonusConfigs>.instance.minSupplyLevel);
		supplyLevelLimitation.GetComponent<Button>().onClick.AddListener(() =>
		{
			supplyLevelLimitation.SetActive(false);

		});

		// The format arguments are a single space and TrueLevelManager.ENDLESS_LEVEL_LIMIT.
		var endlessHintText = String.Format(STRING.Get(StringIDs.unlock_level_hud.ToString()), " ", TrueLevelManager.ENDLESS_LEVEL_LIMIT);//level 35 is the endless level
		endlessLevelLimitation.GetComponentInChildren<Text>().text = STRING.Get(StringIDs.endless_mode_name.ToString()) + ":\n" + endlessHintText;
		endlessLevelLimitation.GetComponent<Button>().onClick.AddListener(() =>
		{
			endlessLevelLimitation.SetActive(false);
		});

        

        // Runs on every DataLoaded event; OnDataLoaded makes a new BonusManager each time but adds
        // the counter and its handlers only once.
        Game.DataLoaded += OnDataLoaded;
        
        Game.DataLoaded += ranksButton.updateNextRankImage;

        contentRectTransform = content.GetComponent<RectTransform>();

        // The inset uses IPHONE_X_OFFSET on both edges.
        if(Game.GetScreenAspect() == ScreenAspects.ratio_iPhoneX) {
            contentRectTransform.offsetMax = -IPHONE_X_OFFSET;
            contentRectTransform.offsetMin = IPHONE_X_OFFSET;
        }

    }

	private void setEndlesslevel()
	{
		// The endless level is the last configured level and needs star records for at least every
		// level before it; with 36 levels, 35 entries start levels[35].
		if (Game.data.starsPerLevel.Count >= Config<LevelsConfig>.instance.levels.Length - 1)
		{
			Game.TrueLevelManager.InitLevel(Config<LevelsConfig>.instance.levels[Config<LevelsConfig>.instance.levels.Length - 1]);
		}
		else
		{
			endlessLevelLimitation.SetActive(true);

		}

	}
    private void getBonus()
    {
		// Below the minimum supply level, the limitation notice is shown instead of a bonus.
		if ((int)Game.data.currentMapLevel < Config<BonusConfigs>.instance.minSupplyLevel)
		{
			supplyLevelLimitation.SetActive(true);
			return;

			
		}
        // No bonus while the countdown is still running.
        if (_bonusCounter.isCounting)
        {
            return;
        }
        // Grants the bonus, shows the popup and starts the next countdown; the button stays
        // disabled until OnFinish turns it back on.
        _bonusManager.getBonus();
        showBonusPopup(_bonusManager.chest);
        startCounter();
		turnOffBonusPannel();
    }

    private void showBonusPopup(Chest chest)
    {
        Game.ui.popupBonus.Show(delegate { }, null);

    }

    private void startCounter()
    {
        // The guard keeps a running countdown from restarting.
        if (!_bonusCounter.isCounting)
        {
            _bonusCounter.start(_bonusManager.getNextBonusDuration());
        }
    }

    private void UpdateBonusCounterText(string time = "") {
        nextPrizeTimerText.text = time;
    }

    private void OnDisable() {
        if (_bonusCounter != null) {
            // Detaches the two handlers OnDataLoaded attached to the counter.
            _bonusCounter.OnFinish -= turnOnBonusPannel;
            _bonusCounter.OnTick -= UpdateBonusCounterText;
        }
    }

	private void turnOffBonusPannel()
    {
        // Disables the supply button and its animator, clears the timer text and hides the shine;
        // turnOnBonusPannel reverses each step.
        openSupplyButton.GetComponent<Button>().interactable = false;
        openSupplyButton.transform.GetComponent<Animator>().enabled = false;
        UpdateBonusCounterText(string.Empty);
		bonusShineParticles.SetActive(false);
        
    }

	private void turnOnBonusPannel()
    {
        openSupplyButton.GetComponent<Button>().interactable = true;
        openSupplyButton.transform.GetComponent<Animator>().enabled = true;
        nextPrizeTimerText.text = string.Empty;
		bonusShineParticles.SetActive(true);
    }

    private void OnDataLoaded() {
        _bonusManager = new BonusManager();

        if (_bonusCounter != null) {
            return;
        }

        // The counter is added to this window's GameObject, so its lifetime follows the window.
        _bonusCounter = gameObject.AddComponent(typeof(Counter)) as Counter;
        _bonusCounter.OnFinish += turnOnBonusPannel;
        _bonusCounter.OnTick += UpdateBonusCounterText;

		if ((int)Game.data.currentMapLevel >= Config<BonusConfigs>.instance.minSupplyLevel)
		{
			// The prize counts as available when the stored timestamp has passed or is zero;
			// otherwise the counter runs for the wait the bonus manager computes.
			if (UnixTimestamp.GetTotalSeconds() >= (int) Game.data.nextDatePrizeAvailable || (int) Game.data.nextDatePrizeAvailable == 0) {
				turnOnBonusPannel();
			} else {
				var duration = bonusManager.updateWaitDuration();

				_bonusCounter.resetRemainingTime(duration);
				startCounter();
			}
        }
		else
		{
			// Below the supply level, a level-end check unlocks the button after a won level at or
			// above it.
			Game.TrueLevelManager.OnLevelEnd += ((level, results, rewards) => checkSupplyAccess(level));

		}

		if ((int)Game.data.currentMapLevel < TrueLevelManager.ENDLESS_LEVEL_LIMIT) //35 is the number of the endless mode level
		{
			// Registered only while the player is below the endless unlock level.
			Game.TrueLevelManager.OnLevelEnd += ((level, results, rewards) => checkEndlessLevelAccess(level));

		}

		// The listener is attached after the counter exists, because getBonus reads it.
		openSupplyButton.GetComponent<Button>().onClick.AddListener(getBonus);
		
		Game.ranksManager.displayStarsCount();
    }

	private void checkSupplyAccess(ILevel levelParam)
	{
		// Skipped while a countdown runs, so an active wait is not cut short.
		if (!_bonusCounter.isCounting)
		{
			if (levelParam.getConfig().number >= Config<BonusConfigs>.instance.minSupplyLevel)
			{
				if (levelParam.isWon)
				{
					supplyLevelLimitation.gameObject.SetActive(false);
					turnOnBonusPannel();
				}
			}
		}
	}

	private void checkEndlessLevelAccess(ILevel levelParam)
	{
		if (levelParam.getConfig().number == TrueLevelManager.ENDLESS_LEVEL_LIMIT) //35 is the number of the endless mode level
		{
			if (levelParam.isWon)
			{
				// endlessShining doubles as a flag, so the particles, hint arrow and click handler
				// are added only once.
				if (endlessShining == null)
				{
					endlessShining = Instantiate(uiParticlesPrefab, _endlessLevel.transform);
					// The particles are scaled to 45% of the prefab's local scale.
					endlessShining.transform.localScale *= 0.45f;
					
					var endlessHintArrow
						= Instantiate(uiHintArrowPrefab, _endlessLevel.transform);

					// The first click on the endless button hides both the particles and the
					// arrow.
					_endlessLevel.onClick.AddListener(() =>
						{
							endlessShining.SetActive(false);
							endlessHintArrow.SetActive(false);
						});
				}
			}

		}
	}

    private void OnShopClick() {
        Game.ui.shop.Show(null);
    }

	private void OnArmoryClick() {
        Game.ui.armory.Show(null);

        // While a tutorial exists, the armory opens with the rockets toggle on.
        if (Game.ui.uiTutorial != null) {
            Game.ui.armory.rockets.isOn = true;
        }
    }

    private void OnProfileClick() {
        Game.ui.profile.Show(null);
    }

    private void OnSettingsClick() {
        Game.ui.settings.Show(null);
    }

    protected override void OnShown() {
        base.OnShown();
        Game.ui.map.Show(null);
        Game.ui.resources.Show(null);
        
        // Stops the current music before starting the menu track.
        Game.sound.StopMusic();
        Game.sound.PlayMenuMusic();

        Game.ui.hud.landscapePanel.pauseButton.SetActive(true);
        Game.ui.hud.landscapePanel.shopButton.SetActive(true);
        
        Game.ui.main.ranksButton.displayStars();

        // The new-rank popup opens only when the ranks manager reports a newly received rank.
        if (Game.ranksManager.hasReceivedNewRank) {
            Game.ui.newRankPopup.Show(null);
        }
    }
}
