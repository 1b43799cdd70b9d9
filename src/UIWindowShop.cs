/*
 * Shop window with rockets, coins and specials tabs driven by three toggles. OnInitialize builds
 * every card once from ShopItemsConfig, placing each group under a splitter container and
 * collecting the cards' Animators into a weapons list and a resources list. Each show opens the
 * tab chosen by currentTab, which setStartingPosition sets and OnHiding resets to Weapons, and
 * plays the cards' "show" triggers through a single coroutine. Coin cards are also kept in
 * _coinCards so they can be activated or deactivated together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowShop : UIWindow
{
	[SerializeField]
	private ScrollRect _rocketsTab;
	[SerializeField]
	private ScrollRect _coinsTab;
	[SerializeField]
	private ScrollRect _specialsTab;
	[SerializeField]
	private Toggle _rockets;
	[SerializeField]
	private Toggle _coins;
	[SerializeField]
	private Toggle _specials;
	[SerializeField]
	private UIShopCard _cardWeaponPrefab;
	[SerializeField]
	private UIShopCard _cardGearsPrefab;
	[SerializeField]
	private UIShopCard _cardCoinsPrefab;
	[SerializeField]
	private Transform _cardSpliterPrefab;
	[SerializeField]
	private Transform _coinsContainer;
	[SerializeField]
	private Transform _weaponsContainer;

	private Coroutine revealCardsCoroutine;
	private List<Animator> weaponsAnimators;
	private List<Animator> resourcesAnimators;

	private const int COINS_POSITION = -1544;
	private bool wasActive = false;
	private ShopCategory currentTab = ShopCategory.Weapons;

	private List<UIShopCard> _coinCards = new List<UIShopCard>();

	protected override void OnInitialize()
	{
		base.OnInitialize();
		_rockets.onValueChanged.AddListener(OnRocketsSelected);
		_coins.onValueChanged.AddListener(OnCoinsSelected);
		_specials.onValueChanged.AddListener(OnSpecialsSelected);

		weaponsAnimators = new List<Animator>();
		resourcesAnimators = new List<Animator>();

		// Each weapon type gets its own splitter; after filling, every child of that splitter adds
		// its Animator to the rockets tab's reveal list, in creation order.
		foreach (var weaponGroup in Config<ShopItemsConfig>.instance.weaponItems.GroupBy(x => x.weaponType))
		{
			var grouper = Instantiate(_cardSpliterPrefab, _weaponsContainer, false);

			foreach (ShopItem item in weaponGroup)
			{
				CreateAndFillCard(grouper, item);
			}
			foreach (Transform subItem in grouper)
			{
				weaponsAnimators.Add(subItem.GetComponent<Animator>());
			}
		}

		// Coin items are grouped by category; their card Animators go to the resources list that
		// the coins tab reveals.
		foreach (var category in Config<ShopItemsConfig>.instance.coins.GroupBy(y => y.category))
		{
			var grouper = Instantiate(_cardSpliterPrefab, _coinsContainer, false);

			foreach (ShopItem item in category)
			{
				CreateAndFillCard(grouper, item);
			}
			foreach (Transform subItem in grouper)
			{
				resourcesAnimators.Add(subItem.GetComponent<Animator>());
			}
		}

		// Finishes purchasing setup only when the shop service reports it is not initialized.
		if (!Game.shop.IsInitialized())
		{
			Game.shop.FinishInitializePurchasing();
		}
	}

	public void ActivateCoinCards()
	{
		foreach (var item in _coinCards)
		{
			item.activate();
		}
	}

	public void DeactivateCoinCards()
	{
		foreach (var item in _coinCards)
		{
			item.deactivate();
		}
	}

	/// <summary>
	/// Picks the prefab by item category; any category other than Weapons, Coins and UpgradePoints
	/// creates no card and only logs an error. Only coin cards are registered in _coinCards.
	/// </summary>
	private void CreateAndFillCard(Transform target, ShopItem itemConfig)
	{
		UIShopCard card = null;

		if (itemConfig.category == ShopCategory.Weapons)
		{
			card = Instantiate(_cardWeaponPrefab, target, false);
		}

		if (itemConfig.category == ShopCategory.Coins)
		{
			card = Instantiate(_cardCoinsPrefab, target, false);
			_coinCards.Add(card);
		}

		if (itemConfig.category == ShopCategory.UpgradePoints)
		{
			card = Instantiate(_cardGearsPrefab, target, false);
		}

		if (card != null)
		{
			card.Init(itemConfig);
		}
		else
		{
			Debug.LogError("card null state");
		}
	}

	private void OnRocketsSelected(bool selected)
	{
		if (selected)
		{
			HideWindowsExceptOne(_rocketsTab.gameObject);
			currentTab = ShopCategory.Weapons;
		}
	}

	private void OnCoinsSelected(bool selected)
	{
		// Switches views only when the coins tab is not already in the hierarchy; coin cards are
		// activated on every value change, deselection included.
		if (selected && !_coinsTab.gameObject.activeInHierarchy)
		{
			HideWindowsExceptOne(_coinsTab.gameObject);
			currentTab = ShopCategory.Coins;
		}

		ActivateCoinCards();
	}

	private void OnSpecialsSelected(bool selected)
	{
		// Unlike the other tabs, this leaves currentTab unchanged, so OnShown still treats it by
		// its last value.
		if (selected)
		{
			HideWindowsExceptOne(_specialsTab.gameObject);
		}
	}

	private IEnumerator animateCards(List<Animator> animators)
	{
		// Hack for shifting animations
		if (currentTab == ShopCategory.Coins && animators == resourcesAnimators)
		{
			// Revealing the resources list while on the coins tab runs the triggers from the last
			// card to the first; any other reveal runs first to last.
			for (int i = animators.Count - 1; i >= 0; i--)
			{
				animators[i].SetTrigger("show");
			}
		}
		else
		{
			for (int i = 0; i < animators.Count; i++)
			{
				animators[i].SetTrigger("show");
			}
		}

		// Elastic scrolling is set for the coins tab once reveal starts; OnHiding sets it back to
		// Unrestricted.
		_coinsTab.movementType = ScrollRect.MovementType.Elastic;

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Keeps one reveal coroutine at a time: a new request stops the running one before starting.
	/// </summary>
	private void revealCards(List<Animator> animators)
	{
		if (revealCardsCoroutine != null)
		{
			StopCoroutine(revealCardsCoroutine);
		}

		revealCardsCoroutine = StartCoroutine(animateCards(animators));
	}

	/// <summary>
	/// Deactivates each of the three tab views that is not targetView, then activates targetView.
	/// </summary>
	private void HideWindowsExceptOne(GameObject targetView)
	{
		if (targetView != _rocketsTab.gameObject)
		{
			_rocketsTab.gameObject.SetActive(false);
		}
		else
		{
			if (!_rocketsTab.gameObject.activeInHierarchy)
			{
			}
		}

		if (targetView != _coinsTab.gameObject)
		{
			_coinsTab.gameObject.SetActive(false);
		}
		else
		{
			if (!_coinsTab.gameObject.activeInHierarchy)
			{
			}
		}

		if (targetView != _specialsTab.gameObject)
		{
			_specialsTab.gameObject.SetActive(false);
		}

		targetView.SetActive(true);
	}

	protected override void OnShowing()
	{
		base.OnShowing();
		Game.ui.resources.Show();
		Game.ui.resources.switchHearsPanel(true);
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		// The resources bar stays when the main window is still visible, and the switchHearsPanel
		// panel stays while the armory is visible.
		if (!Game.ui.main.isVisible)
		{
			Game.ui.resources.Hide(true);
		}
		// Resetting here means the next show opens the rockets tab unless setStartingPosition is
		// called before it.
		currentTab = ShopCategory.Weapons;
		_callerWindow = null;

		if (!Game.ui.armory.isVisible)
		{
			Game.ui.resources.switchHearsPanel(false);
		}

		wasActive = false;
		_coinsTab.movementType = ScrollRect.MovementType.Unrestricted;
	}

	/// <summary>
	/// Specials shares the rockets branch. Coins and UpgradePoints both turn on the coins toggle
	/// and share one tab, scrolled to x = COINS_POSITION for Coins and to zero for UpgradePoints.
	/// Their cards are revealed only when the coins tab is inactive at that point or wasActive is
	/// still false, i.e. on the first OnShown since the last hide.
	/// </summary>
	protected override void OnShown()
	{
		var coinsTransform = _coinsContainer.GetComponent<RectTransform>();

		switch (currentTab)
		{
			case ShopCategory.Weapons:
			case ShopCategory.Specials:
				_rockets.isOn = true;
				revealCards(weaponsAnimators);
				break;

			case ShopCategory.Coins:
				_coins.isOn = true;
				if (!_coinsTab.gameObject.activeSelf || (_coinsTab.gameObject.activeSelf && !wasActive))
				{
					revealCards(resourcesAnimators);
				}				
				coinsTransform.anchoredPosition = new Vector2(COINS_POSITION, 0);
				break;

			case ShopCategory.UpgradePoints:
				coinsTransform.anchoredPosition = Vector2.zero;
				_coins.isOn = true;
				if (!_coinsTab.gameObject.activeSelf || (_coinsTab.gameObject.activeSelf && !wasActive))
				{
					revealCards(resourcesAnimators);
				}
				break;
		}

		wasActive = true;

		base.OnShown();
	}

	/// <summary>
	/// Takes effect on the next OnShown; call it before showing, since OnHiding resets the tab.
	/// </summary>
	public void setStartingPosition(ShopCategory category)
	{
		currentTab = category;
	}

}
