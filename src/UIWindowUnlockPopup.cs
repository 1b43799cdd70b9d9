/*
 * Shows a weapon's name, description, icon and unlock price, and handles buying it. OnInitialize
 * has to run first so the buttons are wired. Show fills the texts and images and stores the two
 * callbacks. Confirming spends the coins, sets the weapon's unlock bit, adds its starting ammo,
 * refreshes the UI, saves and then opens the armory upgrade window. Two weapons get extra steps:
 * the boss weapon grants an "hp+5" upgrade and shows a tower HP label for four seconds, and
 * Rocket1 starts a freezer tutorial story.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Updated unlock popup panel
/// </summary>
public class UIWindowUnlockPopup : UIWindow
{
	private WeaponConfig _weaponConfig;

	/// <summary>
	/// texts of names
	/// </summary>
	[SerializeField]
	private Text _weaponName;

	/// <summary>
	/// description of weapon
	/// </summary>
	[SerializeField]
	private Text _weaponDescription;

	/// <summary>
	/// Price of weapon unloock
	/// </summary>
	[SerializeField]
	private Text _price;

	/// <summary>
	/// Weapon icon
	/// </summary>
	[SerializeField]
	private Image _avatar;

	/// <summary>
	/// Weapon background image
	/// </summary>
	[SerializeField]
	private Image _weaponBg;

	/// <summary>
	/// Callbacks and button handlers
	/// </summary>
	[SerializeField]
	private Action _callbackOk;

	[SerializeField]
	private Action _callbackNo;

	[SerializeField]
	private Button _noButton;

	[SerializeField]
	private Button _okButton;

	[SerializeField]
	private GameObject _customeDescription;

	[SerializeField]
	private GameObject _towerHP;

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Listeners are added once here, so calling Show again does not stack handlers.
		_okButton.onClick.AddListener(OnOkClick);
		_noButton.onClick.AddListener(OnBackClick);
	}
    
	public void Show(WeaponConfig weaponConfig, Action okCallback, Action closeCallback, UIWindow callerWindow = null)
	{
		base.Show(callerWindow);

		_weaponConfig = weaponConfig;
		// The background changes only when the config names one; otherwise the previous sprite
		// stays.
		if (weaponConfig.backGround != string.Empty)
		{
			_weaponBg.sprite = SpriteHolder.GetSprite(weaponConfig.backGround);
			_weaponBg.SetNativeSize();
		}
		_weaponName.text = STRING.Get(_weaponConfig.weaponName);
		_weaponDescription.text = STRING.Get(_weaponConfig.weaponDescription);
		// An empty avatar falls back to the icon, and the native size is then doubled, so a 64x64
		// sprite shows at 128x128.
		_avatar.sprite = SpriteHolder.GetSprite(weaponConfig.avatar == string.Empty ? _weaponConfig.icon : _weaponConfig.avatar);
		_avatar.SetNativeSize();
		_avatar.GetComponent<RectTransform>().sizeDelta *= 2;
		_customeDescription.SetActive(weaponConfig.unlockIndex == 13);
		// With an unlockPrice of 500 this shows 500, a space and the localized coins word in lower
		// case.
		_price.text = $"{_weaponConfig.unlockPrice} {STRING.Get(StringIDs.coins.ToString()).ToLower()}";

		// Both callbacks are replaced on every Show.
		_callbackNo = closeCallback;
		_callbackOk = okCallback;

		Game.analyticsHelper.SendEvent(new AnalyticsEvent("show_unlock_window", _weaponConfig.weaponName));
	}

	#region OnEvent

	protected override void OnBackClick()
	{
		base.OnBackClick();

		if (_callbackNo != null)
			_callbackNo();

		Hide(false);
	}

	private void OnOkClick()
	{
		// When coins are short, the resource bar shakes, a record is sent and the popup stays
		// open.
		if (!Game.playerCoins.canSpend(_weaponConfig.unlockPrice))
		{
			Game.ui.resources.shakeLackOfResources(PlayerResourceType.COINS);
			Game.Send(new GameRecord(GameRecordType.InsufficientFunds, "failed_unlock_" + _weaponConfig.weaponName, 0, _weaponConfig.unlockPrice, 0, 0, 0));

			return;
		}

		Game.analyticsHelper.SendEvent(new AnalyticsEvent("unlock", _weaponConfig.weaponName));

		// Saving waits until the spend, unlock, weapon refresh and ammo steps are done, so the
		// saved progress includes all of them.
		Game.playerCoins.spend(_weaponConfig.unlockPrice, true);
		// unlockIndex is a bit position: index 3 gives 1 << 3 = 8 as the UnlockList flag.
		UnlockManager.setUnlock((UnlockList)(1 << _weaponConfig.unlockIndex));
		Game.ActiveEquipment.RefreshWeapons();

		Game.data.weaponsAmmo.AddAmmo(_weaponConfig.weaponType, _weaponConfig.startAmmo);
		Game.ui.resources.RefreshAmmoData(_weaponConfig.weaponType, false);

		Game.ui.armory.Refresh();

		Game.SaveProgress();

		// The ok callback runs after saving but before the popup hides.
		if (_callbackOk != null)
			_callbackOk();

		Game.Send(new GameRecord(GameRecordType.SpendCoins, "unlock_" + _weaponConfig.weaponName, 0, -_weaponConfig.unlockPrice, 0, 0, 0));

		Game.sound.PlaySound(TapSfxType.UIUnlock, 1f);

		Hide(false);

		if (_weaponConfig.weaponType == WeaponType.BossMain1)
		{
			List<string> upgradeNames = new List<string>
				{
					"hp+5"
				};

			// Empty packs are filtered out, and the first upgrade of the first remaining pack is
			// applied.
			List<List<Upgrade>> upgradesPack = Game.ui.armoryUpgrade.getUpgradesPackList(upgradeNames).Where(pack => pack.Count > 0).ToList();
			Game.playerBase.upgradeController.AddUpgrade(upgradesPack[0][0], null);

			Game.upgradesInfo.Save();
			Game.SaveProgress();

			_towerHP.SetActive(true);
			// Moving the label under the armory upgrade content keeps it visible after this popup
			// hides; Invoke removes it after 4 seconds.
			_towerHP.transform.SetParent(Game.ui.armoryUpgrade.content.transform);
			Invoke("destroyTowerHPLabel", 4f);
		}
		else if (UnlockManager.isUnlocked(UnlockList.Unlock14) && _towerHP != null)
			destroyTowerHPLabel();

		// The upgrade window opens for the weapon just bought.
		Game.ui.armoryUpgrade.Show(_weaponConfig, null);

		if (_weaponConfig.weaponType == WeaponType.Rocket1)
		{
			// The freezer tutorial starts only when the story callback runs, after the upgrade
			// window hides.
			Game.ui.plot.show(() =>
			{
				Game.ui.armoryUpgrade.Hide(true);
				Game.ui.freezerTutorial.StartTutorial();
			}, new Plot(0, "freezer rocket sketch", STRING.Get(StringIDs.freezer_tutorial_story_line.ToString()), false), true, null);
		}
	}

	private void destroyTowerHPLabel()
	{
		Destroy(_towerHP);
	}

	#endregion
}
