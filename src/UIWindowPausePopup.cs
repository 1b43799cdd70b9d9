/*
 * Pause menu: showing it pauses the game, sets the audio toggles from saved preferences and adapts
 * the layout for endless levels. Menu and restart hide it while keeping the caller, then open the
 * exit confirmation or start a restart that reopens this popup. Back unpauses; if the player base
 * is dead, it either takes a life and shows a lose popup with a random tip, or shows the fatality
 * popup when no lives remain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWindowPausePopup : UIWindow {

    [SerializeField] private Button _menuButton;
    [SerializeField] private Button _restartButton;
    [SerializeField] private Toggle _instaWin;
    [SerializeField] private Toggle _isFedor;
    [SerializeField] private Toggle muteSound;
    [SerializeField] private Toggle muteMusic;
    [SerializeField] private RectTransform audioPanel;

    private Vector2 AUDIO_PANEL_OFFSET = new Vector2(228, 315);

    protected override void OnInitialize() {
        base.OnInitialize();

        _menuButton.onClick.AddListener( () => {
            Hide(true);
            Game.ui.confirmExitPopup.Show(this);
        } );

        _restartButton.onClick.AddListener(() => {
            Hide(true);
            Game.TrueLevelManager.RestartFromPause(() => { Game.ui.pausePopup.Show(); });
        });

        // Both flags are forced off at initialization before the toggles mirror them, so the
        // toggles start unchecked.
        Game.playerBase.isFedor = false;
        Game.playerBase.instaWin = false;

        _isFedor.isOn = Game.playerBase.isFedor;
        _instaWin.isOn = Game.playerBase.instaWin;
        _isFedor.onValueChanged.AddListener(OnIsFedor);
        _instaWin.onValueChanged.AddListener(OnInstaWin);

        // Toggle values go straight to the sound switches. OnShowing sets isOn from PlayerPrefs,
        // which can also fire these listeners when the value changes.
        muteMusic.onValueChanged.AddListener(Game.sound.switchMusic);
        muteSound.onValueChanged.AddListener(Game.sound.switchSound);
    }

    private void OnIsFedor(bool val) {
        Game.playerBase.isFedor = val;
    }

    private void OnInstaWin(bool val) {
        Game.playerBase.instaWin = val;
    }

    protected override void OnShowing() {
        base.OnShowing();
        Game.SetPause(true);
        muteSound.isOn = PlayerPrefs.GetInt("sound_enabled", 1) == 1;
        muteMusic.isOn = PlayerPrefs.GetInt("music_enabled", 1) == 1;

        // Restart is hidden in endless levels. The audio panel height there is
        // AUDIO_PANEL_OFFSET.y (315), and AUDIO_PANEL_OFFSET.x (228) otherwise.
        _restartButton.gameObject.SetActive(!Game.TrueLevelManager.isEndlessLevel);
        audioPanel.sizeDelta = new Vector2(audioPanel.sizeDelta.x, Game.TrueLevelManager.isEndlessLevel ? AUDIO_PANEL_OFFSET.y : AUDIO_PANEL_OFFSET.x);
    }

    protected override void OnBackClick() {
        base.OnBackClick();
        Game.SetPause(false);

        // While the player base is alive, back only unpauses.
        if (!Game.playerBase.isDead) {
            return;
        }

        // With at least one life, a life is removed and a tip picked at random from the
        // equipment's tip list is shown. Otherwise the fatality popup offers refilling lives or
        // going back to the main screen.
        if (Game.data.lives >= 1) {
            var list = Game.ActiveEquipment.tipsConfig.tipConfigs;
            var tip = STRING.Get(list[UnityEngine.Random.Range(0, list.Count)].tip);
            Game.player.RemoveLife();

            Game.ui.losePopup.Show(tip);
        }
        else {
            Game.ui.fatalityPopup.Show(
                STRING.Get(StringIDs.level_failed.ToString()), STRING.Get(StringIDs.one_life_lost.ToString()),
                () => { Game.ui.refillLivesPopup.Show(); },
                () => { Game.TrueLevelManager.ToMainScreen(); });
        }
    }

}
