/*
 * Shop card that Init fills from a ShopItem, copying its weapon, category, unlock, amount and
 * price into fields read later by Start, OnEnable and Click. Coin cards register their Google Play
 * and App Store product ids with Game.shop and pass clicks to the store purchase. Weapon, special
 * and upgrade-point cards spend coins directly, grant the reward, and send analytics and a
 * GameRecord. Locked cards shake instead of buying, and activate and deactivate switch every card
 * graphic between the normal and greyscale materials.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIShopCard : MonoBehaviour
{
    ShopItem _config;

    [SerializeField] Image _background;
    [SerializeField] Image _avatar;
    [SerializeField] Image _coin;
    [SerializeField] List<Image> _coinIcon;
    [SerializeField] Text _name;
    [SerializeField] Text _amount;
    [SerializeField] Text _price;
    [SerializeField] private Button iconButton;
    [SerializeField] private GameObject lockedBackground;
    [SerializeField] private GameObject lockedFooter;

    [SerializeField] Animator _animator;

    /// <summary>
    /// Amount and price stay -1 until Init copies the item's values.
    /// </summary>
    private int amount = -1;
    private WeaponType weapon;
    private float _shopPrice = -1;
    private ShopCategory category;
    private UnlockList unlock;

    /// <summary>
    /// Returns the card itself, allowing the call to be chained after instantiation.
    /// </summary>
    public UIShopCard Init(ShopItem item)
    {
        _config = item;
        weapon = _config.weaponType;
        category = _config.category;
        unlock = _config.unlockIndex;
        amount = _config.amount;
        _shopPrice = _config.shopPrice;

        // Only weapon cards set the avatar sprite and name; other categories keep what the prefab
        // shows.
        if (category == ShopCategory.Weapons)
        {
            _avatar.sprite = SpriteHolder.GetSprite(_config.iconId);
            _avatar.SetNativeSize();
            
            // Fix size of EMP
            if (weapon == WeaponType.EMP)
                _avatar.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 363);
            
            _name.text = STRING.Get(_config.name);
        }

        if (_config.category == ShopCategory.Coins)
        {
            // First throws InvalidOperationException if storeData has no entry for that store, so
            // coin items need both a Google Play and an App Store entry.
            var googleId = _config.storeData.First(x => x.eStoreId == EStoreId.GooglePlay).productId;
            var appleId = _config.storeData.First(x => x.eStoreId == EStoreId.AppStore).productId;
            Game.shop.AddProduct(_config.id, googleId, appleId);
        }

        // The price shows the raw float here; Start replaces it with a "$"-prefixed value for coin
        // cards.
        _amount.text = "x" + amount;
        _price.text = _shopPrice.ToString();
        
        // Each Init call adds one more Click listener.
        iconButton.onClick.AddListener(Click);

        RectTransform iconButtonRect = iconButton.GetComponent<RectTransform>();
        iconButtonRect.anchorMin = Vector2.zero;
        // Stretches the button over its parent; the (1, 1) sizeDelta adds one unit in each axis on
        // top of the parent size.
        iconButtonRect.anchorMax = iconButtonRect.sizeDelta = Vector2.one;

        return this;
    }

    private void shakeCard()
    {
        if (_animator != null) _animator.SetTrigger("shake");
        else Debug.LogError("No animator to shake " + name);
    }
    private void pressCard()
    {
        if (_animator != null) _animator.SetTrigger("press");
        else Debug.LogError("No animator to shake " + name);
    }

    void Start()
    {
        if (category == ShopCategory.Coins)
            _price.text = "$" + _shopPrice;

        if (_coin != null)
        {
            // Locked cards get a greyscale coin; OnEnable puts the normal material back once the
            // unlock is reached.
            if (!UnlockManager.isUnlocked(unlock)) _coin.material = WindowManager.UIGreyscale;
        }
    }

    private void Click()
    {
        // Every coin-spending branch rounds the price with Mathf.RoundToInt, which rounds halves
        // to even, so a price of 2.5 costs 2 and 3.5 costs 4.
        switch (category)
        {
            case ShopCategory.Weapons:
                // The card's own unlock gates weapon purchases; a locked card only plays the shake
                // animation.
                if (UnlockManager.isUnlocked(unlock))
                {
                    if (Game.playerCoins.canSpend(Mathf.RoundToInt(_shopPrice)))
                    {
                        Game.playerCoins.spend(Mathf.RoundToInt(_shopPrice), true);

                        Game.data.weaponsAmmo.AddAmmo(weapon, amount);
                        Game.ui.resources.RefreshAmmoData(weapon);

                        pressCard();

                        // No current level means the shop was opened from the menu, giving the
                        // "in_menu_shop_" prefix; otherwise events use "in_game_shop_".
                        string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                        Game.analyticsHelper.SendEvent(new AnalyticsEvent(placePrefix + _config.id));

                        // Spending is logged as a negative amount, e.g. price 150 gives -150,
                        // while failed attempts log the positive price.
                        Game.Send(new GameRecord(GameRecordType.SpendCoins, placePrefix + "purchase_" + _config.id, 0, -Mathf.RoundToInt(_shopPrice)));
                    }
                    else
                    {
                        Game.ui.resources.shakeLackOfResources(PlayerResourceType.COINS);

                        string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                        Game.analyticsHelper.SendEvent(new AnalyticsEvent(placePrefix + "insufficient_coins_" + _config.id));

                        Game.Send(new GameRecord(GameRecordType.InsufficientFunds, placePrefix + "failed_" + _config.id, 0, Mathf.RoundToInt(_shopPrice)));
                    }
                }
                else
                {
                    shakeCard();
                }
                break;
            case ShopCategory.Specials:
                // Specials need all three of Unlock04, Unlock05 and Unlock06, not the card's own
                // unlock.
                if (UnlockManager.isUnlocked(UnlockList.Unlock04) && UnlockManager.isUnlocked(UnlockList.Unlock05) && UnlockManager.isUnlocked(UnlockList.Unlock06))
                {
                    if (Game.playerCoins.canSpend(Mathf.RoundToInt(_shopPrice)))
                    {
                        Game.playerCoins.spend(Mathf.RoundToInt(_shopPrice), true);
                        // One purchase adds the card's amount to each of the three weapons' ammo.
                        Game.data.weaponsAmmo.AddAmmo(WeaponType.NukeBomb0, amount);
                        Game.data.weaponsAmmo.AddAmmo(WeaponType.EMP, amount);
                        Game.data.weaponsAmmo.AddAmmo(WeaponType.Tornado, amount);
                        Game.ui.resources.RefreshAmmoData(weapon);

                        string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                        // Unlike the weapon branch, specials send a GameRecord but no analytics
                        // event.
                        Game.Send(new GameRecord(GameRecordType.SpendCoins, placePrefix + "purchase_" + _config.id, 0, -Mathf.RoundToInt(_shopPrice)));

                        pressCard();
                    }
                    else
                    {
                        Game.ui.resources.shakeLackOfResources(PlayerResourceType.COINS);

                        string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                        Game.Send(new GameRecord(GameRecordType.InsufficientFunds, placePrefix + "failed_" + _config.id, 0, Mathf.RoundToInt(_shopPrice)));
                    }
                }
                else
                {
                    shakeCard();
                }
                break;
            case ShopCategory.Coins:
                if (_config.category == ShopCategory.Coins)
                {
                    // Coin packs are bought through the store, and returning here skips the
                    // resource refresh at the end of Click.
                    Game.shop.Purchase(_config);
                    return;
                }

                break;
            case ShopCategory.UpgradePoints:
                // Upgrade points have no unlock check and play no press animation.
                if (Game.playerCoins.canSpend(Mathf.RoundToInt(_shopPrice)))
                {
                    Game.playerCoins.spend(Mathf.RoundToInt(_shopPrice), true);

                    Game.playerUpgradePoints.add(amount, true);

                    string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                    Game.analyticsHelper.SendEvent(new AnalyticsEvent(placePrefix + _config.id));

                    Game.Send(new GameRecord(GameRecordType.SpendCoins, placePrefix + "purchase_" + _config.id, 0, -Mathf.RoundToInt(_shopPrice)));
                }
                else
                {

                    string placePrefix = Game.TrueLevelManager.currentLevel == null ? "in_menu_shop_" : "in_game_shop_";

                    Game.ui.resources.shakeLackOfResources(PlayerResourceType.COINS);

                    Game.analyticsHelper.SendEvent(new AnalyticsEvent(placePrefix + "insufficient_coins_" + _config.id));

                    Game.Send(new GameRecord(GameRecordType.InsufficientFunds, placePrefix + "failed_" + _config.id, 0, Mathf.RoundToInt(_shopPrice)));
                }
                break;
        }

        // Reached after every weapon, special and upgrade-point click, whether the purchase
        // succeeded or not.
        Game.ui.resources.Refresh();
    }

    private void OnEnable()
    {
        // Unlock01 cards never touch the lock overlays or the coin material here.
        if (unlock == UnlockList.Unlock01) return;
        // Cards missing either locked object skip the overlay logic.
        if (lockedBackground == null || lockedFooter == null) return;

        if (UnlockManager.isUnlocked(unlock) && _coin != null)
        {
            _coin.material = WindowManager.UIUnlitTransparent;
        }

        // Overlays are re-evaluated on each enable, so an unlock gained while the shop is hidden
        // shows on the next open.
        lockedBackground.SetActive(!UnlockManager.isUnlocked(unlock));
        lockedFooter.SetActive(!UnlockManager.isUnlocked(unlock));
    }

    public void activate()
    {
        // Enables the button and restores the normal material on the card graphics and every coin
        // icon; deactivate is the greyscale, non-interactive mirror.
        iconButton.interactable = true;

        _name.material = WindowManager.UIUnlitTransparent;
        _avatar.material = WindowManager.UIUnlitTransparent;
        _background.material = WindowManager.UIUnlitTransparent;

        if (_coin != null) _coin.material = WindowManager.UIUnlitTransparent;
        foreach (Image img in _coinIcon)
            img.material = WindowManager.UIUnlitTransparent;
    }

    public void deactivate()
    {
        iconButton.interactable = false;

        _name.material = WindowManager.UIGreyscale;
        _avatar.material = WindowManager.UIGreyscale;
        _background.material = WindowManager.UIGreyscale;

        if (_coin != null) _coin.material = WindowManager.UIGreyscale;
        foreach (Image img in _coinIcon)
            img.material = WindowManager.UIGreyscale;
    }

}
