/*
 * Supply-crate reward popup. Show resets it to a closed, shining box. Tapping the box reads the
 * current chest from the bonus manager, fills the reward texts, shows the panels for nonzero
 * amounts, plays the open animation and sends a record. Half a second later the shine is hidden.
 * After one second, Update starts showing the countdown to the next supply until the bonus counter
 * stops counting. Back hides the window and runs the callback given to Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowBonus : UIWindow
{
    [SerializeField]
    Action callback;
    [SerializeField]
    private Text upgradePoints;
    [SerializeField]
    private Text coins;
    [SerializeField]
    private Text ammo;
    [SerializeField]
    private Text mediumAmmo;
    [SerializeField]
    private Text nextSupply;
    [SerializeField]
    private Button box;
    [SerializeField]
    private GameObject chestContainer;
    [SerializeField]
    private GameObject upgradePointsRewardPanel;
    [SerializeField]
    private GameObject coinsRewardPanel;
    [SerializeField]
    private GameObject ammoRewardPanel;
    [SerializeField]
    private GameObject mediumAmmoRewardPanel;
    [SerializeField]
    private GameObject shining;
    [SerializeField]
    private GameObject message;
    [SerializeField]
    private Animator boxAnimator;

    /// <summary>
    /// Set by enableCounting one second after the chest opens, and cleared on each showing; gates
    /// the countdown text in Update.
    /// </summary>
    private bool isShowNextCrate;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        box.onClick.AddListener(openChest);
    }

    public void Show(Action closeCallback, UIWindow callerWindow = null)
    {
        shining.SetActive(true);
        box.gameObject.SetActive(true);
        chestContainer.SetActive(false);
        box.interactable = true;
        base.Show(callerWindow);
        // The callback is stored after base.Show, so it is in place before any back click.
        callback = closeCallback;
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        message.SetActive(true);
        isShowNextCrate = false;
        nextSupply.text = string.Empty;
        nextSupply.gameObject.SetActive(true);
    }

    void openChest()
    {
        // Invoke calls by method name, so these strings must match the method names exactly.
        Invoke("enableCounting", 1);
        Game.sound.PlaySound(TapSfxType.Chest);
        Chest chest = Game.ui.main.bonusManager.chest;
        // Resource totals are refreshed without animation before the reward amounts are displayed.
        Game.ui.resources.refreshResourcesSilently();
        Invoke("hideShining", 0.5f);
        boxAnimator.SetTrigger("OpenBox");

        ammo.text = chest.basicRocketAmmo.ToString();
        coins.text = chest.coins.ToString();
        upgradePoints.text = chest.upgradePoints.ToString();
        mediumAmmo.text = chest.freezerRocketAmmo.ToString();

        Game.Send(new GameRecord(GameRecordType.SupplyCrates, "supply_crate", 0, chest.coins, chest.upgradePoints, chest.basicRocketAmmo, chest.freezerRocketAmmo));

        ammoRewardPanel.SetActive(chest.basicRocketAmmo > 0);
        coinsRewardPanel.SetActive(chest.coins > 0);
        upgradePointsRewardPanel.SetActive(chest.upgradePoints > 0);
        // The medium-ammo panel depends on the unlock state alone, not on the chest's freezer ammo
        // amount.
        mediumAmmoRewardPanel.SetActive(UnlockManager.isUnlocked(UnlockList.Unlock02));

        message.SetActive(false);
    }

    void enableCounting()
    {
        isShowNextCrate = true;
    }

    protected override void Update()
    {
        base.Update();
        if (!isVisible||!isShowNextCrate)
        {
            return;
        }
        // While counting, the text shows the localized label followed by the main screen's timer
        // text. Once counting stops, the line is hidden and stays hidden until the next showing.
        if (Game.ui.main.bonusCounter.isCounting)
        {
            nextSupply.text = string.Format("{0} {1}", STRING.Get(StringIDs.next_supply_in.ToString()), Game.ui.main.NextPrizeTimerText.text);
        }
        else
        {
            nextSupply.gameObject.SetActive(false);
        }            
    }

    void hideShining()
    {
        shining.SetActive(false);
    }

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
