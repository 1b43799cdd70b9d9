/*
 * Confirms leaving a level. Showing the popup pauses the game, starts the lives panel blinking
 * after a short realtime delay, and shows either the endless-mode message or the lives panel.
 * Confirming unpauses, removes a life unless the level was endless, returns to the main screen and
 * saves progress. Hiding stops the blinking and unpauses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowConfirmExitPopup : UIWindow
{
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Text _messageText;
    [SerializeField]
	private UILivesPanel livesPanel;
    [SerializeField]
    private GameObject _livesPanelHolder;
    [SerializeField]
    private GameObject _messageTextEndless;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        _okButton.onClick.AddListener(exit);
        // The localized template gets a line break as argument 0 and the localized confirmation
        // question as argument 1.
        _messageText.text = string.Format(STRING.Get(StringIDs.you_will_lose_1_life.ToString()), "\n", STRING.Get(StringIDs.are_you_sure.ToString()));
    }

    private void exit()
    {
        // The popup is hidden and the game unpaused before leaving the level, so the main screen
        // does not start paused.
        Hide(false);
        Game.SetPause(false);
        if (!Game.TrueLevelManager.wasEndlessLevel)
        {
            Game.player.RemoveLife();
        }
        Game.TrueLevelManager.ToMainScreen();
        Game.SaveProgress();
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        StartCoroutine(startBlinking());
        Game.SetPause(true);
        _messageTextEndless.SetActive(Game.TrueLevelManager.isEndlessLevel);
        _livesPanelHolder.SetActive(!Game.TrueLevelManager.isEndlessLevel);
    }

	private IEnumerator startBlinking() {
		// WaitForSecondsRealtime counts unscaled time, so the delay elapses even when the pause
		// has scaled game time down.
		yield return new WaitForSecondsRealtime(0.1f);
		livesPanel.startBlinking();
	}

    protected override void OnHiding()
    {
        base.OnHiding();
		livesPanel.stopBlinking ();
        Game.SetPause(false);
    }
}
