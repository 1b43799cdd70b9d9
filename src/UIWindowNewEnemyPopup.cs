/*
 * Popup introducing a new enemy aircraft. Show fills the localized header, the lower-cased stat
 * texts and the sprite from the given config, and OnShown then resets the level manager's
 * new-enemy state. Back hides the popup without restoring the caller window and then runs the
 * stored close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowNewEnemyPopup : UIWindow {
    [SerializeField] Text header;
    [SerializeField] Text speed;
    [SerializeField] Text weapon;
    [SerializeField] Text damage;
    [SerializeField] Text attackRange;
    [SerializeField] Text ok;
    [SerializeField] Image image;
    private System.Action callback;
    private const int enemyImageWidth = 428;


    /// <summary>
    /// enemyConfig must be non-null even though it defaults to null, because every text and the
    /// sprite are read from it.
    /// </summary>
    public void Show(System.Action closeCallback, AircraftConfig enemyConfig = null,  UIWindow callerWindow = null) {
        
        base.Show(callerWindow);

        callback = closeCallback;
        ok.text = STRING.Get(StringIDs.start_level.ToString());
        header.text = STRING.Get(LocalizationData.AircraftsDictionary[enemyConfig.simpleName]);
        speed.text = STRING.Get(enemyConfig.speedParameter).ToLower();
        weapon.text = STRING.Get(enemyConfig.weaponParameter).ToLower();
        damage.text = STRING.Get(enemyConfig.damageParameter).ToLower();
        attackRange.text = STRING.Get(enemyConfig.attackRangeParameter).ToLower();

        image.sprite = SpriteHolder.GetSprite(enemyConfig.simpleName);
        image.preserveAspect = true;
        // The native size is applied first and then overridden with a 428x428 square;
        // preserveAspect keeps the sprite from stretching inside it.
        image.SetNativeSize();
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(enemyImageWidth, enemyImageWidth);
    }

    protected override void OnShown()
    {
        base.OnShown();
        Game.TrueLevelManager.resetNewEnemy();
    }

    protected override void OnBackClick() {
        base.OnBackClick();
        Hide(false);
        if (callback != null) callback();
    }
}
