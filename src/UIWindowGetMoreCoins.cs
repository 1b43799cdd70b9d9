/*
 * Generic message popup with one OK button; Show sets the button label and the message and stores
 * optional OK and back callbacks. The OK click and the back action each run their own callback
 * when it is non-null, then hide the window with Hide(false).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIWindowGetMoreCoins : UIWindow {
    
    [SerializeField]
    private Button _okButton;
    
    [SerializeField]
    private Action _callbackOk;
    [SerializeField]
    private Action _callbackNo;
    [SerializeField]
    private Text message;
    
    protected override void OnInitialize() {
        base.OnInitialize();
        _okButton.onClick.AddListener(OnOkClick);
    }

    public void Show(Action closeOk, Action closeNo, string messageParam, string okButtonText = "OK", UIWindow callerWindowParam = null) {
        base.Show(callerWindowParam);
        // The label goes to the first Text found under the OK button, so the button hierarchy must
        // contain one.
        _okButton.GetComponentInChildren<Text>().text = okButtonText;

        message.text = messageParam;

        _callbackOk = closeOk;
        _callbackNo = closeNo;
    }

    private void OnOkClick() {
        if (_callbackOk != null) {
            _callbackOk();
        }
        Hide(false);
    }
    protected override void OnBackClick()
    {
        if (_callbackNo != null)
        {
            _callbackNo();
        }
        Hide(false);
    }
}
