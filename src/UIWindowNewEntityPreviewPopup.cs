/*
 * Preview popup for a newly unlocked item. Show sets the header, the localized OK and description
 * texts, the sprite and optional shine particles, and stores two callbacks. OK runs its callback
 * and then hides, back hides and then runs the close callback, and hiding turns the particles off.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowNewEntityPreviewPopup : UIWindow {
    [SerializeField] Text header;
    [SerializeField] Text ok;
    [SerializeField] Text description;
    [SerializeField] Image image;
    [SerializeField] GameObject shineParticles;
    [SerializeField] Button _okButton;

    private System.Action _callbackBack;
    private System.Action _callbackOk;

    protected override void OnInitialize()
    {
        base.OnInitialize();

        _okButton.onClick.AddListener(OnOkClick);
    }


    public void Show(System.Action closeCallback, System.Action okCallback, string headerText, string nameText, string okText, Sprite sprite, bool isShining = false, UIWindow callerWindow = null) {
        base.Show(callerWindow);

        this._callbackBack = closeCallback;
        this.ok.text = STRING.Get(okText);
        this.header.text = headerText;
        // The player_tower key gets " HP" appended to its localized text; other keys are shown
        // localized as they are.
        description.text = nameText == "player_tower" ? STRING.Get(nameText) + " HP" : STRING.Get(nameText);
        _callbackOk = okCallback;
        image.sprite = sprite;
        // Height is fixed at 463 while the width keeps the prefab's value, and preserveAspect fits
        // the sprite inside that box.
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.GetComponent<RectTransform>().sizeDelta.x, 463);
        image.preserveAspect = true;
        // Particles are only switched on here; OnHiding switches them off, so a later show without
        // shine does not keep them lit.
        if (isShining) {
            shineParticles.SetActive(true);
        }
    }

   

    protected override void OnHiding()
    {
        base.OnHiding();
        shineParticles.SetActive(false);
    }

    protected override void OnBackClick() {
        base.OnBackClick();
        Hide(false);
        if (_callbackBack != null) _callbackBack();
    }

    protected void OnOkClick() {
        if (_callbackOk != null) _callbackOk();
        Hide(false);
    }
}
