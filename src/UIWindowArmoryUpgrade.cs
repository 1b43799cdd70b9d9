/*
 * Shows one weapon config in detail: artwork, localized name and description, an ammo purchase
 * button, and up to MAX_UPGRADES upgrade rows. Show looks for the matching upgrade controller in
 * this order: active regular weapons, special weapons, modules matched by unlock index, and
 * finally the player base for "player_tower". The controller can stay null. Upgrade names from the
 * config are created through UpgradeFactory, grouped by a fixed list of names, and the non-empty
 * groups fill the rows in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowArmoryUpgrade : UIWindow
{
    [SerializeField]
    private Image _avatar;
    [SerializeField]
    private Image _weaponBg;
    [SerializeField]
    private Text _weaponName;
    [SerializeField]
    private Text _weaponDescription;
    [SerializeField]
    private Text ammo;
    [SerializeField]
    private Button buyAmmo;
    [SerializeField]
    private UIModificator _modificatorPrefab;
    [SerializeField]
    private List<UIModificator> _modificators;
    [SerializeField]
    private Transform _modificatorContainer;
    public Transform modificatorContainer {
        get
        {
            return _modificatorContainer;
        }
    }

    private WeaponConfig _currentWeapon;

    /// <summary>
    /// Ammo units added per purchase click.
    /// </summary>
    private const int ammoUnit = 1;
    public const int MAX_UPGRADES = 4;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Replaces the serialized list with MAX_UPGRADES fresh instances, created once and reused
        // by every Show.
        _modificators = new List<UIModificator>(MAX_UPGRADES);
        for (int i = 0; i < MAX_UPGRADES; i++)
        {
            var newModificator = Instantiate(_modificatorPrefab, _modificatorContainer, false);
            _modificators.Add(newModificator);
        }

        // Reads _currentWeapon at click time, so it acts on whichever weapon Show set last. On
        // success it spends coins, adds ammoUnit ammo, refreshes the ammo display and records the
        // spend as a negative amount. Otherwise it shakes the coins indicator and records the
        // price that was needed.
        buyAmmo.onClick.AddListener(() =>
        {
            if (Game.playerCoins.canSpend(_currentWeapon.ammoPrice))
            {
                Game.playerCoins.spend(_currentWeapon.ammoPrice, true);
                Game.data.weaponsAmmo.AddAmmo(_currentWeapon.weaponType, ammoUnit);
                Game.ui.resources.RefreshAmmoData(_currentWeapon.weaponType);
                Game.Send(new GameRecord(GameRecordType.SpendCoins, $"buy_ammo_{ammoUnit}_{_currentWeapon.weaponName}", 0, -_currentWeapon.ammoPrice));
            }
            else
            {
                Game.ui.resources.shakeLackOfResources(PlayerResourceType.COINS);
                Game.Send(new GameRecord(GameRecordType.InsufficientFunds, $"failed_buy_ammo_{ammoUnit}_{_currentWeapon.weaponName}", 0, _currentWeapon.ammoPrice));
            }
        });
               
    }

    public void Show(WeaponConfig weaponConfig, UIWindow window = null)
    {
        Show(window);
        _currentWeapon = weaponConfig;
        ammo.text = _currentWeapon.ammoPrice.ToString();
        // The purchase button is hidden for weapons with an ammo price of 0 or less.
        buyAmmo.gameObject.SetActive(weaponConfig.ammoPrice > 0);

        // With an empty background name, the sprite from the previously shown weapon stays in
        // place.
        if (weaponConfig.backGround != string.Empty)
        {
            _weaponBg.sprite = SpriteHolder.GetSprite(weaponConfig.backGround);
            _weaponBg.SetNativeSize();
        }

        // Falls back to the icon when no avatar is configured.
        _avatar.sprite = SpriteHolder.GetSprite(weaponConfig.avatar == string.Empty?weaponConfig.icon: weaponConfig.avatar);
        _avatar.preserveAspect = true;
        _weaponName.text = STRING.Get(_currentWeapon.weaponName);
        _weaponDescription.text = string.IsNullOrEmpty(_currentWeapon.weaponDescription) ? string.Empty : STRING.Get(_currentWeapon.weaponDescription);

        UpgradeController controller = null;

        // Empty groups are dropped. For example, a weapon with only speed and Range upgrades
        // yields two packs: row 0 gets speed, row 1 gets Range, and rows 2 and 3 are hidden.
        var upgradeData = getUpgradesPackList(_currentWeapon.upgradeList).Where(pack => pack.Count > 0).ToList();
        var weapon = Game.ActiveEquipment.regularWeapons.FirstOrDefault(x => x.getWeaponType() == _currentWeapon.weaponType);
        if (weapon == null) weapon = Game.ActiveEquipment.specialWeapons.FirstOrDefault(x => x.getWeaponType() == _currentWeapon.weaponType);
        if (weapon != null) controller = weapon.getUpgradeController();
        if (controller == null)
        {
            var module = Game.ActiveEquipment.modulesHolder.getModules().FirstOrDefault(x => x.getUnlockIndex() == _currentWeapon.unlockIndex);
            if (module == null)
            {
                if (_currentWeapon.weaponName == "player_tower")
                {
                    controller = Game.playerBase.upgradeController;
                }
            }
            else
            {
                controller = module.getWeapon().getUpgradeController();
            }
        }

        _modificatorContainer.gameObject.SetActive(true);
        // If more than MAX_UPGRADES groups are non-empty, only the first four in grouping order
        // get a row.
        for (int i = 0; i < _modificators.Count; i++)
        {
            if (upgradeData.Count <= i)
            {
                _modificators[i].gameObject.SetActive(false);
            }
            else
            {
                _modificators[i].gameObject.SetActive(true);
                var currentUpgradePack = upgradeData[i];
                var modificator = _modificators[i];
                modificator.Init(controller, currentUpgradePack, _currentWeapon.upgradePrices);
            }
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        ammo.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
    }

    /// <summary>
    /// Always returns eleven lists in the fixed order below, regardless of config order. Upgrades
    /// whose name matches none of the eleven are left out of every group. Names are matched
    /// exactly, including case and spaces.
    /// </summary>
    public List<List<Upgrade>> getUpgradesPackList(List<string> upgradeList)
    {
        var allUpgrades = upgradeList.Select(upgradeName => UpgradeFactory.instance.CreateUpgrade(upgradeName)).ToList();
        
        var grouppedList = new List<List<Upgrade>>();

        grouppedList.Add(allUpgrades.Where(up => up.name == "speed").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "damage").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "slowdowndamage").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "slowdown").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "duration").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "Reload time").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "Range").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "capacity").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "damage_reduce").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "Health points").ToList());
        grouppedList.Add(allUpgrades.Where(up => up.name == "Hit area").ToList());

        return grouppedList;
    }

    /// <summary>
    /// Rechecks the button state of every row, hidden ones included.
    /// </summary>
    public void updateUIModificators()
    {
        foreach (var modificator in _modificators)
        {
            modificator.buttonStateCheck();
        }
    }
}
