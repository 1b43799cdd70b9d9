/*
 * Runs the freezer tutorial over a FreezerTutorialLevel whose tutorial state number drives
 * everything. StartTutorial shows the window, starts the level, caches both weapons' ammo and
 * hides the pause and shop buttons; it must run first, since Update does nothing and onSkipClick
 * dereferences the level until then. Update refills ammo, shows the panel for states 3, 5 and 6
 * and tears the window down at 7. onSkipClick, throttled and ignored before state 3, swaps panels,
 * at state 6 ends the level and restores ammo, then advances the level's state. _prevState always
 * holds the panel currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowFreezerTutorial : UIWindow
{
	[SerializeField]
	private Button _skipButton;
	[SerializeField]
	private Button _shootButton;

	[SerializeField]
	private GameObject[] _states;

	[SerializeField]
	private RectTransform _tintTargetShow;

	private GameObject _prevState;
	private float timeSinceLastTip;
	private const float tipsCooldown = 0.5f;
	private FreezerTutorialLevel _freezerTutorialLevel;
	private int cachedDestructorAmmo;
	private int cachedFreezerAmmo;
	private const int REFILL_AMMO = 10;

	private void passTap()
	{
		_skipButton.gameObject.SetActive(true);
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		_skipButton.onClick.AddListener(onSkipClick);
		_shootButton.onClick.AddListener(OnShootClick);
	}



	public virtual void StartTutorial()
	{
		Show();
		Game.TrueLevelManager.InitFreezerTutorialLevel();
		Game.sound.PlayMenuMusic();
		_freezerTutorialLevel = (FreezerTutorialLevel)Game.TrueLevelManager.currentLevel;
		_prevState = _states[0];

		// Turning on the second regular weapon slot's toggle selects the weapon at index 1, whose
		// ammo is cached next.
		Game.ui.hud.landscapePanel.regularWeaponSlots[1].GetComponent<Toggle>().isOn = true;
		UIWeaponSlot.onChangeWeapon += hideWeaponState;

		// Both counts are cached so state 6 can put them back over any refills made during the
		// level.
		cachedDestructorAmmo = Game.ActiveEquipment.regularWeapons[0].getAmmo();
		cachedFreezerAmmo = Game.ActiveEquipment.regularWeapons[1].getAmmo();

		Game.ui.hud.landscapePanel.pauseButton.SetActive(false);
		Game.ui.hud.landscapePanel.shopButton.SetActive(false);
	}

	/// <summary>
	/// Hides the second panel once the player switches to the Rocket0 weapon.
	/// </summary>
	private void hideWeaponState(IWeapon weapon)
	{
		if (weapon.getWeaponType() == WeaponType.Rocket0)
		{
			_states[1].SetActive(false);
		}
	}

	private void OnShootClick()
	{
		StartCoroutine(Game.playerBase.RotateAndShoot(0.3f, _freezerTutorialLevel.getTargetPosition(), Game.playerBase.currentWeapon.Fire, TapSfxType.RocketLaunch));
		_tintTargetShow.gameObject.SetActive(false);
		onSkipClick();
	}

	public void onSkipClick()
	{
		// Taps within 0.5 s of the last accepted one are dropped; the timer grows in Update and
		// resets only below.
		if (timeSinceLastTip < tipsCooldown)
		{
			return;
		}

		var currentTipIndex = _freezerTutorialLevel.getCurrentTutorialState();

		// Before state 3 taps do nothing, including not advancing the level.
		if (currentTipIndex < 3) return;

		timeSinceLastTip = 0f;
		_prevState.SetActive(false);

		// State n shows _states[n - 2], e.g. state 3 shows _states[1]; from _states.Length + 2 on,
		// the previous panel is shown again instead.
		if (currentTipIndex < _states.Length + 2)
		{
			_prevState = _states[currentTipIndex - 2];
		}

		_prevState.SetActive(true);

		switch (currentTipIndex)
		{
			case 3:
				_skipButton.gameObject.SetActive(false);
				break;

			case 6:
				_states[2].SetActive(false);
				Game.TrueLevelManager.silentQuit();
				_skipButton.gameObject.SetActive(false);
				// Writes back the counts cached in StartTutorial and refreshes both ammo displays.
				Game.data.weaponsAmmo.SetAmmo(WeaponType.Rocket0, cachedDestructorAmmo);
				Game.data.weaponsAmmo.SetAmmo(WeaponType.Rocket1, cachedFreezerAmmo);
				Game.ui.resources.RefreshAmmoData(WeaponType.Rocket0, true);
				Game.ui.resources.RefreshAmmoData(WeaponType.Rocket1, true);
				Hide(true);
				Game.ui.armoryUpgrade.Show(Game.ActiveEquipment.regularWeapons[1].getConfig);
				passTap();
				break;
		}

		_freezerTutorialLevel.incrementState();
	}

	protected override void Update()
	{
		// Does nothing until StartTutorial has set the level.
		if (_freezerTutorialLevel == null) return;

		// Both weapons are refilled to REFILL_AMMO whenever they run empty while the tutorial level
		// is in progress, so the player cannot get stuck; the ammo put back at its end stays.
		if (_freezerTutorialLevel.state() == LevelState.InProgress && Game.ActiveEquipment.regularWeapons[0].getAmmo() <= 0)
		{
			Game.data.weaponsAmmo.SetAmmo(WeaponType.Rocket0, REFILL_AMMO);
		}

		if (_freezerTutorialLevel.state() == LevelState.InProgress && Game.ActiveEquipment.regularWeapons[1].getAmmo() <= 0)
		{
			Game.data.weaponsAmmo.SetAmmo(WeaponType.Rocket1, REFILL_AMMO);
		}

		base.Update();

		timeSinceLastTip += Time.deltaTime;

		// Polled every frame; activateState returns early when the panel is already current, so
		// repeats are cheap.
		switch (_freezerTutorialLevel.getCurrentTutorialState())
		{
			case 3:
				activateState(0);
				break;

			case 5:
				activateState(1);				
				break;

			case 6:
				{
					activateState(2);
					if (!_skipButton.gameObject.activeSelf)
					{
						passTap();
					}
				}
				break;

			case 7: //end tutorial
				// The static event would otherwise keep calling hideWeaponState on the destroyed
				// window.
				UIWeaponSlot.onChangeWeapon -= hideWeaponState;

				Destroy(content.gameObject);
				Destroy(gameObject);
				break;
		}
	}

	/// <summary>
	/// Hides the previous panel and shows _states[stateIdx]; panel 0 is re-shown if it is current
	/// but was hidden.
	/// </summary>
	private void activateState(int stateIdx)
	{
		if(stateIdx == 0 && _prevState == _states[stateIdx] && !_prevState.activeSelf)
		{
			_prevState.SetActive(true);
		}

		if(_prevState == _states[stateIdx])
		{
			return;
		}
		
		_prevState.SetActive(false);
		_prevState = _states[stateIdx];
		_prevState.SetActive(true);
	}
}
