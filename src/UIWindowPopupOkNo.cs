/*
 * OK/No dialog that pauses the game while shown, unless the map is visible or the game is already
 * paused, and it only undoes a pause it started itself. Each button runs its callback and then
 * hides without restoring the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowPopupOkNo : UIWindow {
    [SerializeField] Text _header;
    [SerializeField] Text _message;
    [SerializeField] Text _ok;
    [SerializeField] Button _okButton;
    [SerializeField] Button _noButton;
    [SerializeField] System.Action _callbackOk;
    [SerializeField] System.Action _callbackNo;

    private bool hasPausedTheGame = false;

    protected override void OnInitialize() {
        base.OnInitialize();

        _okButton.onClick.AddListener(OnOkClick);
        // The no button shares OnBackClick with the back action.
        _noButton.onClick.AddListener(OnBackClick);
    }


    public void Show(string headerText, string messageText, System.Action closeOk, System.Action closeNo, Sprite imageSprite = null, string okText = "OK",  UIWindow callerWindowParam = null) {
        base.Show(callerWindowParam);
        _header.text = headerText;
        _message.text = messageText;
        _ok.text = okText.ToUpper();

        _callbackOk = closeOk;
        _callbackNo = closeNo;
        // The flag is kept only while the game is still paused, so a pause cleared elsewhere is
        // not undone later by Hide.
        hasPausedTheGame = hasPausedTheGame && Game.pause;
        if(!Game.ui.map.isVisible && !Game.pause) Game.SetPause(hasPausedTheGame = true);
    }

    public override void Hide(bool showCallerWindow = true)
    {
        base.Hide(showCallerWindow);
        // Unpauses only when this popup set the pause, and leaves pauses set by others in place.
        if (hasPausedTheGame) Game.SetPause(hasPausedTheGame = false);
    }

    private void OnOkClick() {
        if (_callbackOk != null) _callbackOk();
        Hide(false);
    }

    protected override void OnBackClick() {
        if (_callbackNo != null) _callbackNo();
        Hide(false);
    }
}
