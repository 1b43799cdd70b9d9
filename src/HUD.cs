/*
 * Drives the in-game heads-up display. It forwards weapon, level and score refreshes to the
 * landscape layout panel, shows wave banners that hide themselves after a timer, and toggles the
 * time-left panel, the final countdown and the low-HP borders. In play mode, each frame it moves
 * floating HP labels above the tracked aircraft by projecting their world positions onto the
 * canvas, and it stops tracking aircraft that are gone or have no HP left. Labels from
 * ShowHPUnderOverAircraft last as long as their aircraft, while those from ShowHP destroy
 * themselves after two seconds. All wave banner calls share one hide timer, so each new banner
 * restarts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUD : UIWindow
{
	[SerializeField]	private UIHUDLayout		_landscapePanel;

	[SerializeField]	private Text			_wave;
	[SerializeField]	private Text			_waveRewardEndless;
	[SerializeField]	private Text			_waveEndlessEnemies;
	[SerializeField]	private Text            _hpPrefab;
	[SerializeField]	private Text			_timeLeftText;
	[SerializeField]	private Animator		_waveAnimator;
	[SerializeField]	private HUDMessage		_hudComboKills;
	[SerializeField]	private HUDMessage		_hudHintsInARow;
	[SerializeField]	private HUDMessage		_hudCoins;
	[SerializeField]	private GameObject		_finalCountdown;
	[SerializeField]	private GameObject		_lowHPBorders;

	private const float	hideWaveIn = 5f;

	/// <summary>
	/// Holds the running hide timer so every wave text call can stop it before starting a new one;
	/// otherwise an older timer could hide a newer banner early.
	/// </summary>
	private Coroutine	_hideWave;


	private List<BaseAircraft> aircraftsList = new List<BaseAircraft>();

	/// <summary>
	/// Aircraft to drop are collected here during the Update loop and removed after it, because
	/// removing from aircraftsList inside its own foreach would throw.
	/// </summary>
	private List<BaseAircraft> removeList = new List<BaseAircraft>();


	public bool isTimeLeftActive
	{
		// Reads the parent's own active flag, which is the object switchTimePanel toggles.
		get { return _timeLeftText.transform.parent.gameObject.activeSelf; }
	}

	public HUDMessage		hudCoins
	{
		get { return _hudCoins; }
	}

	public HUDMessage HudComboKills
	{
		get { return _hudComboKills; }
	}

	public HUDMessage HudHintsInARow
	{
		get { return _hudHintsInARow; }
	}

	public UIHUDLayout	landscapePanel
	{
		get { return _landscapePanel; }
	}


	protected override void OnInitialize()
	{
		_landscapePanel.Init();
	}

	

	/// <summary>
	/// Besides refreshing the weapon panel, this resets the low-HP borders, time panel, final
	/// countdown and low-ammo indicator to hidden.
	/// </summary>
	public void			Refresh(List<IWeapon> regularWeapons, List<IWeapon> specialWeapons)
	{	
		_landscapePanel.Refresh(regularWeapons, specialWeapons);
		switchLowHPBorders(false);
		switchTimePanel(false);
		_finalCountdown.SetActive(false);
		landscapePanel.lowAmmo.SetActive(false);
	}



	protected override void Update()
	{
		if (Game.playMode == false)
			return;

		// The landscape panel shows only when width exceeds height: 1920x1080 shows it, while
		// 1080x1920 and square screens hide it.
		_landscapePanel.gameObject.SetActive(Screen.width > Screen.height);

		RectTransform		canvasRect = Game.ui.Canvas.GetComponent<RectTransform>();

		if (aircraftsList.Count != 0)
		{
			foreach (var air in aircraftsList)
			{
				// A missing or dead aircraft is queued for removal, and its label is destroyed
				// only when the aircraft reference is still there to reach it.
				if (air == null || air.hp <= 0)
				{
					if (air != null && air.textHp != null)
					Destroy(air.textHp.gameObject);
					removeList.Add(air);
					continue;
				}

				air.textHp.text = string.Format("{0:0.00}", air.hp);

				// The label follows a point 1.6 world units above the aircraft, in viewport
				// coordinates running 0 to 1 across the screen.
				Vector2		viewportPosition = Camera.main.WorldToViewportPoint(air.transform.position +  new Vector3(0f, 1.6f, 0f));
				// Converts viewport coordinates into an offset from the canvas centre: with a
				// canvas 800 wide, viewport x 0.75 gives 0.75*800 - 400 = 200.
				Vector2		proportionalPosition = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
					viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

				air.textHp.GetComponent<RectTransform>().anchoredPosition = proportionalPosition;
			}
			foreach (var airRemove in removeList)
			{
				aircraftsList.Remove(airRemove);
			}
			removeList.Clear();
		}
	}

	/// <summary>
	/// The label is parented under content, and Update positions and updates it each frame until
	/// the aircraft is removed.
	/// </summary>
	public void ShowHPUnderOverAircraft(BaseAircraft baseAircraft)
	{
		var	hpLabel = Instantiate(_hpPrefab, content.transform, false).gameObject;
		baseAircraft.textHp = hpLabel.GetComponent<Text>();
		aircraftsList.Add(baseAircraft);
	}

	public void ShowHP(int hpAmount)
	{
		var	hpLabel = Instantiate(_hpPrefab, content.transform, false).gameObject;

		var	text = hpLabel.GetComponent<Text>();
		text.text = "+" + hpAmount;

		Vector2		pos;
		// The mouse position becomes a local canvas point, moves 75 units up, and then returns to
		// world space to place the label.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(Game.ui.Canvas.GetComponent<RectTransform>(), Input.mousePosition, Game.ui.Canvas.worldCamera, out pos);
		pos.y += 75;

		hpLabel.GetComponent<RectTransform>().position = Game.ui.Canvas.transform.TransformPoint(pos);

		StartCoroutine(HideText(hpLabel));
	}

	private IEnumerator HideText(GameObject text)
	{
		yield return new WaitForSeconds(2f);

		Destroy(text);
	}

	public void	UpdateLevel()
	{
		_landscapePanel.UpdateLevel();
	}
    
    public void UpdateScores()
	{
		_landscapePanel.UpdateScore();
	}


    /// <summary>
    /// Each wave banner overload shows the banner and restarts the five-second hide timer.
    /// </summary>
    public void SetWaveText(int index)
    {		
		_wave.transform.parent.gameObject.SetActive(true);
        _wave.text = STRING.Get(StringIDs.wave.ToString()) + " " + index;
		if (_hideWave != null) StopCoroutine(_hideWave);
		_hideWave = StartCoroutine(HideTextIn(hideWaveIn));
    }

	public void SetWaveText(string waveDescription)
	{
		_wave.transform.parent.gameObject.SetActive(true);
		_wave.text = STRING.Get(waveDescription);
		if (_hideWave != null) StopCoroutine(_hideWave);
		_hideWave = StartCoroutine(HideTextIn(hideWaveIn));
	}

	/// <summary>
	/// A reward of zero or less fires the plain "endless" trigger and leaves the reward text
	/// unchanged.
	/// </summary>
	public void	SetEndlessWaveText(LevelWave wave, int index, int reward)
    {
        _wave.transform.parent.gameObject.SetActive(true);
        _wave.text = STRING.Get(StringIDs.wave.ToString()) + " " + index;
        _waveEndlessEnemies.text = wave.count + " " + STRING.Get(StringIDs.enemies.ToString()).ToLower();
        if (reward > 0)
        {
            _waveAnimator.SetTrigger("endless_reward");
            _waveRewardEndless.text = "+" + reward;
        }
        else
        {
            _waveAnimator.SetTrigger("endless");
        }
		
		if (_hideWave != null) StopCoroutine(_hideWave);
		_hideWave = StartCoroutine(HideTextIn(hideWaveIn));
    }

	private IEnumerator HideTextIn(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		_wave.transform.parent.gameObject.SetActive(false);
	}

	public	void	displayLevelRemainingTime(Vector2 time)
	{
		// Each component below 10 gets a leading zero: (3, 7) shows "03 : 07" and (12, 5) shows
		// "12 : 05"; a negative second component clears the text.
		string		newStart = (time[0] < 10) ? "0" : string.Empty;
		string		newEnd = (time[1] < 10) ? "0" : string.Empty;

		_timeLeftText.text = (time[1] >= 0) ? string.Format("{0}{1} : {2}{3}", newStart, time[0], newEnd, time[1]) : string.Empty;	
	}

	public	void	switchTimePanel(bool isOn)
	{
		_timeLeftText.transform.parent.gameObject.SetActive(isOn);
	}

	public	void	displayFinalCountdown(int seconds)
	{
		// Writes the number into the first Text under the countdown object, then shows it; Refresh
		// hides the countdown again.
		_finalCountdown.GetComponentInChildren<Text>().text = seconds.ToString();
		_finalCountdown.SetActive(true);
	}

	public	void	switchLowHPBorders(bool isOn)
	{
		_lowHPBorders.SetActive(isOn);
	}
}
