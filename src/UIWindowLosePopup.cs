/*
 * Popup shown after a lost level. OK restarts through RestartFromPause, passing a delegate that
 * goes to the main screen, and then hides the popup. Back and background both go straight to the
 * main screen. Show does nothing while the map is visible. Otherwise it shows a rocket refill
 * notice when the first regular weapon holds fewer rounds than the previous level's first restock
 * entry. The lives panel animates one second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWindowLosePopup : UIWindow {
    
    [SerializeField]
    private Button okButton;

    [SerializeField]
    private UILivesPanel _uiLivesPanel;

    [SerializeField]
    private Text livesCounter;
	[SerializeField]
	private Text tip;
	[SerializeField]
	private Text refillAmmo;


    protected override void OnInitialize() {
        base.OnInitialize();

        okButton.onClick.AddListener(delegate {
		Game.TrueLevelManager.RestartFromPause(delegate {
			Game.TrueLevelManager.ToMainScreen();
		});
			Hide(true);
        });

		_backButton.onClick.AddListener(delegate {
			Game.TrueLevelManager.ToMainScreen();
		});

		_backgroundButton.onClick.AddListener(delegate {
			Game.TrueLevelManager.ToMainScreen();
		});
    }

    public void Show(string tipText, UIWindow callerWindow = null)
    {
	    if(Game.ui.map.isVisible) {
		    return;
	    }
        base.Show(callerWindow);

	    // Reads index 0 of restockAmmo, so the previous level's config needs at least one restock
	    // entry.
	    int rocketsRestockCount = Game.TrueLevelManager.previousLevel.getConfig().restockAmmo[0].ammoCount;

	    if (Game.ActiveEquipment.regularWeapons[0].getAmmo() < rocketsRestockCount)
	    {
		    // The notice's parent object is toggled, not just the text; with 2 rockets left and a
		    // restock of 5 it shows.
		    refillAmmo.transform.parent.gameObject.SetActive(true);
		    // The restock count fills the first placeholder of the localized message.
		    refillAmmo.text = string.Format(STRING.Get(StringIDs.you_got_rockets_to_try_atain.ToString()), rocketsRestockCount);
	    }
	    else
	    {
		    refillAmmo.transform.parent.gameObject.SetActive(false);
	    }

        tip.text = tipText;

		Invoke("delayLivesPannel", 1);
    }

    protected override void Update()
    {
        base.Update();
        
        if (isVisible == false)
        {
            return;
        }

        // The countdown shows only below GameData.MaxLives; at the maximum the text is blank.
        livesCounter.text = (int) Game.data.lives < GameData.MaxLives ? $"{STRING.Get(StringIDs.next_life_in.ToString())} {UILivesPanel.SecondsToMinutes(Game.player.lifeRespawnIn())}" : string.Empty;
    }

    private void delayLivesPannel()
    {
        _uiLivesPanel.SetLives((int) Game.data.lives, ((int) Game.data.lives) - 1, true);
    }
}
