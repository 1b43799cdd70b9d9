/*
 * Runs the resource bar: coin and upgrade-point counters, ammo counters for four weapon types, the
 * lives panel, and buttons for the shop and for closing. Initialization wires the buttons and
 * adjusts ammo spacing to the screen aspect. While the bar is shown, it listens to add and spend
 * events on coins and upgrade points so the counters update with animation. Hiding removes those
 * listeners and unpauses the game. Other windows call refreshResourcesSilently and RefreshAmmoData
 * to update values without animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowResources : UIWindow
{
	public UILivesPanel uiLivesPanel {get { return _uiLivesPanel; }}

	[SerializeField] private UILivesPanel	_uiLivesPanel		= null;
	[SerializeField] private Button 		_shopButton			= null;
	[SerializeField] private Button 		_shopButton2			= null;
	[SerializeField] private Button			_closeButton		= null;
	
	[SerializeField] private HorizontalLayoutGroup _ammoLayout	= null;
	[SerializeField] private TextCounter	_coins				= null;
	[SerializeField] private TextCounter	_upgradePoints		= null;
	
	[SerializeField] private UIShopWeaponAmmo _basicRocket		= null;
	[SerializeField] private UIShopWeaponAmmo _freezerRocket	= null;
	[SerializeField] private UIShopWeaponAmmo _heavyRocket 		= null;
	[SerializeField] private UIShopWeaponAmmo _emp				= null;
 
	[SerializeField] private Animator _coinsAnimator			= null;
	[SerializeField] private Animator _upgradePointsAnimator	= null;
	[SerializeField] private Animator _heartsPanelAnimator		= null;

	private const int HORIZONTAL_LAYOUT_4x3_SPACING = 58;
	private const int HORIZONTAL_LAYOUT_iPhoneX_SPACING = 230;

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// The second shop button opens the shop at coins, the first at upgrade points; both pass
		// this window as the caller.
		_shopButton2.onClick.AddListener(()=> {
			Game.ui.shop.setStartingPosition(ShopCategory.Coins);
			Game.ui.shop.Show(this);
		});

		_shopButton.onClick.AddListener(() =>
		{
			Game.ui.shop.setStartingPosition(ShopCategory.UpgradePoints);
			Game.ui.shop.Show(this);
		});
		
		// The close button hides five windows in this order, whether or not each one is open.
		_closeButton.onClick.AddListener(() =>
		{
			Game.ui.unlockPopup.Hide();
			Game.ui.armoryUpgrade.Hide();
			Game.ui.ranksPopup.Hide();
			Game.ui.shop.Hide();
			Game.ui.armory.Hide();
		});

		// Any other aspect keeps the spacing set on the prefab.
		switch (Game.GetScreenAspect())
		{
			case ScreenAspects.ratio_4x3:
				_ammoLayout.spacing = HORIZONTAL_LAYOUT_4x3_SPACING;
				break;
			case ScreenAspects.ratio_iPhoneX:
				_ammoLayout.spacing = HORIZONTAL_LAYOUT_iPhoneX_SPACING;
				break;
		}
	}

	public void Refresh()
	{
		Game.UpdateResources();
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		
		// These subscriptions are paired with the removals in OnHiding, so handlers do not pile up
		// across repeated showings.
		Game.playerCoins.OnAdded += updateCoins;
		Game.playerCoins.OnSpent += updateCoins;
		Game.playerUpgradePoints.OnAdded += updateUpgradePoints;
		Game.playerUpgradePoints.OnSpent += updateUpgradePoints;

		refreshAllAmmo();
		Refresh();
		// This runs last, so the counters end on the current amounts without an add or spend
		// animation.
		refreshResourcesSilently();
	}

	public void refreshResourcesSilently()
	{
		_coins.RefreshSilently(Game.playerCoins.Amount);
		_upgradePoints.RefreshSilently(Game.playerUpgradePoints.Amount);
		
		_basicRocket.refreshTextCounter(true);
		_freezerRocket.refreshTextCounter(true);
		_heavyRocket.refreshTextCounter(true);
		_emp.refreshTextCounter(true);
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		
		Game.playerCoins.OnAdded -= updateCoins;
		Game.playerCoins.OnSpent -= updateCoins;
		Game.playerUpgradePoints.OnAdded -= updateUpgradePoints;
		Game.playerUpgradePoints.OnSpent -= updateUpgradePoints;

		Game.SetPause(false);
	}

	private void updateCoins(int delta)
	{
		_coins.Refresh(Game.playerCoins.Amount);

		// A delta of zero triggers no coin animation.
		if (delta > 0)
		{
			_coinsAnimator.SetTrigger("add");
		}

		if (delta < 0)
		{
			_coinsAnimator.SetTrigger("spend");
		}
	}

	public void animateCoinsIAP()
	{
		_coinsAnimator.SetTrigger("add");
	}

	private void updateUpgradePoints(int delta)
	{
		_upgradePoints.Refresh(Game.playerUpgradePoints.Amount);
		
		// Unlike coins, a delta of zero here triggers "spend".
		_upgradePointsAnimator.SetTrigger(delta > 0 ? "add" : "spend");
	}

	private void refreshAllAmmo()
	{
		// Regular and special weapons both go through RefreshAmmoData silently, revealing only the
		// counters that match equipped weapons.
		foreach (IWeapon weapon in Game.ActiveEquipment.regularWeapons)
		{
			RefreshAmmoData(weapon.getWeaponType(), true);
		}
		
		foreach (IWeapon weapon in Game.ActiveEquipment.specialWeapons)
		{
			RefreshAmmoData(weapon.getWeaponType(), true);
		}
	}
	
	public void RefreshAmmoData(WeaponType weapon, bool isSilent= false)
	{
		// Weapon types other than these four are ignored.
		switch (weapon)
		{
			case WeaponType.Rocket0:
				_basicRocket.refreshTextCounter(isSilent);
				_basicRocket.reveal();
				break;
			case WeaponType.Rocket1:
				_freezerRocket.refreshTextCounter(isSilent);
				_freezerRocket.reveal();
				break;
			case WeaponType.Rocket2:
				_heavyRocket.refreshTextCounter(isSilent);
				_heavyRocket.reveal();
				break;
			case WeaponType.EMP:
				_emp.refreshTextCounter(isSilent);
				_emp.reveal();
				break;
		}
	}

	public void shakeLackOfResources(PlayerResourceType resource)
	{
		// Any resource other than COINS shakes the upgrade-points counter.
		Animator animator = resource == PlayerResourceType.COINS ? _coinsAnimator : _upgradePointsAnimator;
		animator.SetTrigger("lack");
	}

	public void switchHearsPanel(bool isOn)
	{
		// Turning the panel on is skipped while the shop or armory is visible; turning it off
		// always triggers "show_hearts".
		if (isOn)
		{
			if (Game.ui.shop.isVisible || Game.ui.armory.isVisible)
			{
				return;
			}
		}
		
		_heartsPanelAnimator.SetTrigger(isOn ? "show_x" : "show_hearts");
	}
}
