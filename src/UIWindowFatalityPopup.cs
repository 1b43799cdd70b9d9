/*
 * Popup that shows a header, a live countdown to the next life and a lives panel. Its refill and
 * close buttons run callbacks supplied to Show. Show stores both callbacks and schedules
 * delayLivesPannel 1.5 seconds later through MonoBehaviour.Invoke, which finds the method by its
 * name string. While the popup is visible, Update rewrites the message every frame from
 * Game.player.lifeRespawnIn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowFatalityPopup : UIWindow
{
    [SerializeField]
    private Text header;

    [SerializeField]
    private Text message;

    [SerializeField]
    private Text ok;

    [SerializeField]
    private Action _callbackOk;
    [SerializeField]
    private Action _callbackNo;

    [SerializeField]
    private Button noButton;

    [SerializeField]
    private Button okButton;

    [SerializeField] 
    private UILivesPanel _uiLivesPanel;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        okButton.onClick.AddListener(OnOkClick);
        noButton.onClick.AddListener(OnBackClick);
    }

    public void Show(string headerText, string messageText, Action refillCallback, Action closeCallback, UIWindow callerWindow = null)
    {
        base.Show(callerWindow);

        header.text = headerText;
        _callbackNo = closeCallback;
        _callbackOk = refillCallback;
		ok.text = STRING.Get(StringIDs.refill_lives.ToString());
        // The string must match the method name exactly, or the lives panel never updates.
        Invoke("delayLivesPannel", 1.5f);
    }

    protected override void Update()
    {
        base.Update();

        if (isVisible == false)
        {
            return;
        }

        message.text = $"{STRING.Get(StringIDs.next_life_in.ToString())} {string.Format("{0}", UILivesPanel.SecondsToMinutes(Game.player.lifeRespawnIn()))}";
    }

    private void delayLivesPannel()
    {
        // Passes the current life count and one less, with true as the third argument; for 3 lives
        // that is SetLives(3, 2, true).
        _uiLivesPanel.SetLives((int) Game.data.lives, ((int) Game.data.lives) - 1, true);
    }

    protected override void OnBackClick()
    {
        base.OnBackClick();

        // The close callback runs before the popup hides; the OK path follows the same order.
        if (_callbackNo != null)
        {
            _callbackNo();
        }

        Hide(false);
    }

    protected void OnOkClick()
    {
        if (_callbackOk != null)
        {
            _callbackOk();
        }
        Hide(true);
    }
}
