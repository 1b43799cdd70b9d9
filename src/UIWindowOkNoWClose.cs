/*
 * Yes/no dialog with separate labels for continuing and starting over. Show sets the texts,
 * upper-cases the OK label and stores both callbacks. The no button is wired to OnBackClick, so
 * both it and the back action run the no callback, and each action runs its callback before
 * Hide(false).
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowOkNoWClose : UIWindow
{
    [SerializeField] Text _message;
    [SerializeField] Text _ok;
    [SerializeField] Text _continuePlayng;
    [SerializeField] Text _startOver;
    [SerializeField] Button _okButton;
    [SerializeField] Button _noButton;
    [SerializeField] System.Action _callbackOk;
    [SerializeField] System.Action _callbackNo;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        _okButton.onClick.AddListener(OnOkClick);
        _noButton.onClick.AddListener(OnBackClick);
   }


    public void Show(string messageText, string continuePlaying, string startOver, System.Action closeOk, System.Action closeNo, Sprite imageSprite = null, string okText = "Yes", UIWindow callerWindowParam = null)
    {
        base.Show(callerWindowParam);
        _message.text = messageText;
        _continuePlayng.text = continuePlaying;
        _startOver.text = startOver;
        _ok.text = okText.ToUpper();

        _callbackOk = closeOk;
        _callbackNo = closeNo;
    }

    private void OnOkClick()
    {
        if (_callbackOk != null) _callbackOk();
        Hide(false);
    }

    /// <summary>
    /// Handles back on its own instead of calling base.OnBackClick: the no callback runs first,
    /// then the window hides without restoring the caller.
    /// </summary>
    protected override void OnBackClick()
    {
        if (_callbackNo != null) _callbackNo();
        Hide(false);
    }
}
