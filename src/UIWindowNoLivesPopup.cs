/*
 * No-lives notice whose message is rebuilt every frame while visible, using the time until the
 * next life from the lives panel. OK and back both hide without restoring the caller and run the
 * same close callback, in opposite order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowNoLivesPopup : UIWindow {
    [SerializeField] Text header;
    [SerializeField] Text message;
    [SerializeField] Text ok;
    [SerializeField] Button OkButton;
    private System.Action callback;


    public void Show(string headerText, string messageText, System.Action closeCallback, string okText = "OK", UIWindow callerWindow = null) {
        // Removing the listener before adding it keeps repeated Show calls from stacking OnOkClick
        // handlers.
        OkButton.onClick.RemoveListener(OnOkClick);
        OkButton.onClick.AddListener(OnOkClick);
        base.Show(callerWindow);
        ok.text = okText;

        callback = closeCallback;

        header.text = STRING.Get(StringIDs.no_lives.ToString());
    }

    protected override void Update() {
        base.Update();
        if (isVisible) {
            message.text = STRING.Get(StringIDs.next_life_in.ToString()) + " " + Game.ui.resources.uiLivesPanel.lifeRespawnIn;
        }
    }

    protected override void OnBackClick() {
        base.OnBackClick();
        Hide(false);
        if (callback != null) callback();
    }

    private void OnOkClick() {
        if (callback != null) callback();
        Hide(false);
    }
}
