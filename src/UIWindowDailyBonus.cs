/*
 * Daily bonus popup that only shows a localized "open cargo box" message and runs a close
 * callback. Initialization subscribes to DataLoaded with an empty handler and wires the back
 * button directly. Show stores the callback and ignores the chest argument. Back hides the window
 * and then runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowDailyBonus : UIWindow
{
    [SerializeField]
    private Text message;
    [SerializeField]
    private Text upgradePoints;
    [SerializeField]
    private Text coins;
    [SerializeField]
    private Text ammo;
    [SerializeField]
    private Image ammoAvatar;
    [SerializeField]
    Action callback;

    [SerializeField]
    private RectTransform listOfBonuses;
    [SerializeField]
    private GameObject scrollPannel;
    [SerializeField]
    private GameObject bonusPrefab;
    [SerializeField]
    private GameObject chestContainer;
    [SerializeField]
    private GameObject upgradePointsRewardPanel;
    [SerializeField]
    private GameObject coinsRewardPanel;
    [SerializeField]
    private GameObject ammoRewardPanel;
    [SerializeField]
    private GameObject particles;
    [SerializeField]
    private GameObject particlesPrefab;

    [SerializeField]
    private Color disabledDayColor;
    [SerializeField]
    private Sprite grayBox;

    private GameObject bonus;
    private bool isNewBox;

    protected override void OnInitialize()
    {
        // base.OnInitialize is not called here, and the back button listener is added in this
        // method itself.
        Game.DataLoaded += OnGameDataLoaded;
        message.text = STRING.Get(StringIDs.open_cargo_box.ToString());
        _backButton.onClick.AddListener(OnBackClick);
    }

    private void OnGameDataLoaded()
    {
    }

    private void showChest()
    {
    }

    /// <summary>
    /// chestParam is accepted but not stored or used; only the caller window and the callback
    /// matter.
    /// </summary>
    public void Show(Action closeCallback, Chest chestParam, UIWindow callerWindow = null)
    {
        Show(callerWindow);
        callback = closeCallback;
    }

    /// <summary>
    /// The callback runs after Hide, so the caller can open another window once this one is
    /// closing; a null callback is skipped.
    /// </summary>
    protected override void OnBackClick()
    {
        base.OnBackClick();
        Hide();
        if (callback != null)
        {
            callback();
        }
    }
}
