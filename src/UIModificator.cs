/*
 * Drives one upgrade row: up to three indicator squares, a price label and Add/Minus buttons that
 * buy or remove upgrades of one kind through an UpgradeController. Init must run before the
 * buttons work. It counts how many matching upgrades the controller already holds, lights that
 * many squares and sets _currentIndex. OnAddClick and OnMinusClick move _currentIndex up and down,
 * spending points and saving. An "hp+5" upgrade in slot 0 offsets upgrade lookups by _shiftIdx.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class UIModificator : MonoBehaviour
{
    #region Public fields
    public Text price;
    public Text modificatorText;
    public UpgradeController upgradeController;
    public Button Add;
    public Button Minus;
    #endregion

    #region Protected fields
    #endregion

    #region Serialization fields
    [SerializeField] List<Image> _squares;
    #endregion

    #region Private fields
    /// <summary>
    /// This is the number of upgrades bought and the index of the next square and price.
    /// </summary>
    int _currentIndex;
    private int[] _upgradePrices;
    private List<Upgrade> _upgrades;
    private const int UPGRADES_COUNT = 3;
    /// <summary>
    /// This is 1 when slot 0 is "hp+5", otherwise 0. It is added only when indexing _upgrades.
    /// </summary>
    private int _shiftIdx;
    #endregion

    #region Public methods
    void Start()
    {
        Add.onClick.AddListener(OnAddClick);
        Minus.onClick.AddListener(OnMinusClick);
    }

    public void Init(UpgradeController _upgradeController, List<Upgrade> upgrades, int[] upgradePrices)
    {
        _currentIndex = 0;
        _upgrades = upgrades;
        _upgradePrices = upgradePrices;
        upgradeController = _upgradeController;
        string rawString = STRING.Get(upgrades[0].name);
        // A name containing "{" is formatted with a newline as argument 0, so "Max{0}HP" becomes
        // "Max", newline, "HP".
        modificatorText.text = rawString.Contains("{") ? string.Format(STRING.Get(upgrades[0].name), "\n") : STRING.Get(upgrades[0].name);

        //deactivating squares
        for (int i = 0; i < UPGRADES_COUNT; i++)
        {
            _squares[i].gameObject.SetActive(false);
        }

        _shiftIdx = _upgrades[0].upgradeNameId == "hp+5" ? 1 : 0;
        // When the controller holds exactly one upgrade and this row starts with "hp+5", no
        // squares are lit and the index stays 0.
        if (!(upgradeController.upgrades.Count == 1 && _upgrades[0].upgradeNameId == "hp+5"))
            for (int i = _shiftIdx; i < upgradeController.upgrades.Count(x => x.name == _upgrades[0].name); i++)
            {
                // For example, with three matching upgrades held and shift 0, squares 0–2 light
                // and the index becomes 3. With shift 1, squares 0–1 light and the index becomes
                // 2.
                _squares[i - _shiftIdx].gameObject.SetActive(true);
                _currentIndex++;
            }

        //deactivating all modificator controls, and skipping others methods
        if (_currentIndex == _upgrades.Count - _shiftIdx)
        {
            Add.gameObject.SetActive(false);
            return;
        }

        if (_currentIndex >= UPGRADES_COUNT)
        {
            // This clamps the index so the price lookup uses the third entry at most.
            _currentIndex = 2;
        }

        price.text = _upgradePrices[_currentIndex].ToString();
        buttonStateCheck();
    }

    public void updateUpgradeController(UpgradeController _upgradeController)
    {
        upgradeController = _upgradeController;
    }

    #endregion
    #region Protected methods

    #endregion
    #region Private methods

    private void OnMinusClick()
    {
        // At index 0 there is nothing to remove.
        if (_currentIndex == 0)
        {
            return;
        }
        else
        {
            // The index is decremented first so it points at the last upgrade bought, whose square
            // and price are then used.
            _currentIndex--;

            _squares[_currentIndex].gameObject.SetActive(false);

            // The shift keeps removal aligned with the upgrade that OnAddClick added at this
            // index.
            upgradeController.RemoveUpgrade(_upgrades[_currentIndex + _shiftIdx].upgradeNameId);
            price.text = _upgradePrices[_currentIndex].ToString();
            buttonStateCheck();
            Game.upgradesInfo.Save();
            Game.SaveProgress();
        }
    }

    private void OnAddClick()
    {
        // When points are short, the resource display shakes and a record carrying the missing
        // price is sent. Nothing else changes.
        if (!Game.playerUpgradePoints.canSpend(_upgradePrices[_currentIndex]))
        {
            Game.ui.resources.shakeLackOfResources(PlayerResourceType.UPGRADEPOINTS);

            string event_name = "failed_" + upgradeController.targetName + " " + _currentIndex + " " + _upgrades[_currentIndex].name;
            Game.Send(new GameRecord(GameRecordType.InsufficientFunds, event_name, 0, 0, _upgradePrices[_currentIndex]));
        }
        else
        {
            Game.playerUpgradePoints.spend(_upgradePrices[_currentIndex], true);
            Game.ui.armory.Refresh();

            _shiftIdx = _upgrades[0].upgradeNameId == "hp+5" ? 1 : 0;
            // Purchases add from _upgrades at index plus shift, while squares and prices use the
            // unshifted index.
            upgradeController.AddUpgrade(_upgrades[_currentIndex + _shiftIdx], null);

            _squares[_currentIndex].gameObject.SetActive(true);

            Game.analyticsHelper.SendEvent(new AnalyticsEvent("upgrade",
                upgradeController.targetName + " " + _currentIndex + " " + _upgrades[_currentIndex].name));

            string event_name = "upg_" + upgradeController.targetName + "_" + _currentIndex + "_" + _upgrades[_currentIndex].name;
            // The spend is recorded as a negative amount.
            Game.Send(new GameRecord(GameRecordType.SpendUpgradePoints, event_name, 0, 0, -_upgradePrices[_currentIndex]));

            _currentIndex++;
            // After the last price there is no next one, so the label keeps the old value.
            if (_upgradePrices.Length > _currentIndex)
            {
                price.text = _upgradePrices[_currentIndex].ToString();
            }

            //update every skill pool
            foreach (Transform row in transform.parent)
            {
                // Spending changes what other rows can afford, so each active sibling refreshes
                // its Add sprite. Every active sibling must carry a UIModificator.
                if (row.gameObject.activeInHierarchy)
                {
                    row.GetComponent<UIModificator>().buttonStateCheck();
                }
            }

            Game.sound.PlaySound(TapSfxType.UIUpgrade, 1.0f);
            Game.upgradesInfo.Save();

            if (_currentIndex == (_upgrades.Count - _shiftIdx))
            {
                Add.gameObject.SetActive(false);
            }
            
            // An "hp+5" row also hides Add once the controller holds four upgrades.
            if (_upgrades[0].upgradeNameId == "hp+5" && upgradeController.upgrades.Count == 4)
            {
                Add.gameObject.SetActive(false);
            }

            Game.SaveProgress();
        }
    }

    public void buttonStateCheck()
    {
        // Before Init there are no upgrades, so nothing is changed.
        if (_upgrades == null)
        {
            return;
        }

        Add.gameObject.SetActive(true);

        if (_currentIndex == _upgrades.Count - _shiftIdx)
        {
            Add.gameObject.SetActive(false);
        }
        else
        {
            Add.image.sprite = SpriteHolder.GetSprite("button green");
            if (_currentIndex >= UPGRADES_COUNT)
            {
                // For example, an index of 3 is clamped to 3 with shift 0, or to 2 with shift 1,
                // before the price lookup.
                _currentIndex = UPGRADES_COUNT - _shiftIdx;
            }

            if (!Game.playerUpgradePoints.canSpend(_upgradePrices[_currentIndex]))
            {
                // A gray sprite marks an upgrade the player cannot afford yet. The button stays
                // visible.
                Add.image.sprite = SpriteHolder.GetSprite("button_gray");
            }
        }
    }
    #endregion
}
