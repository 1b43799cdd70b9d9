/*
 * Runs the settings window: sound, music and notification toggles, language toggles, a version
 * label, and buttons that open levels and reset upgrades. OnInitialize adds the listeners before
 * setting the toggles from stored values, so each isOn change made there also runs its listener.
 * OnShowing re-reads the sound and music flags each time the window opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIWindowSettings : UIWindow
{
    [SerializeField]
    private Toggle muteSound;
    [SerializeField]
    private Toggle muteMusic;
    [SerializeField]
    private Toggle notifications;

    [SerializeField]
    private Toggle enLanguage;
    [SerializeField]
    private Toggle deLanguage;

    [SerializeField]
    private Button openLevels;
    [SerializeField]
    private Button resetUpgrades;

    [SerializeField]
    private Text version;

    [SerializeField]
    private GameObject notificationGrayBG;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        version.text = "v" + Application.version;

        openLevels.onClick.AddListener(OpenAll);
        resetUpgrades.onClick.AddListener(ResetUpgrades);

        // Each toggle passes its new bool straight to the sound system.
        muteMusic.onValueChanged.AddListener(Game.sound.switchMusic);
        muteSound.onValueChanged.AddListener(Game.sound.switchSound);

        // The lambdas ignore the new value, so any change to a language toggle, on or off, saves
        // that toggle's object name as the language.
        enLanguage.onValueChanged.AddListener(a => onLanguageSwitched(enLanguage.name));
        deLanguage.onValueChanged.AddListener(a => onLanguageSwitched(deLanguage.name));

        notifications.onValueChanged.AddListener(onNotificationClick);

        // A missing key defaults to 1, meaning enabled.
        muteSound.isOn = PlayerPrefs.GetInt("sound_enabled", 1) == 1;
        muteMusic.isOn = PlayerPrefs.GetInt("music_enabled", 1) == 1;
        notifications.isOn = NotificationManager.NotificationsIsOn;

        var systemLanguage = UIWindowPreloader.LocalSystemLanguage;
        // For a system language other than "en", the toggle whose object name equals the language
        // code is switched on and every sibling is switched off, which also saves the language
        // through the listeners above.
        if (systemLanguage != "en")
        {
            var buttonsHolder = enLanguage.transform.parent;
            for (int i = 0; i < buttonsHolder.childCount; i++)
            {
                buttonsHolder.GetChild(i).GetComponent<Toggle>().isOn = buttonsHolder.GetChild(i).gameObject.name == systemLanguage;
            }
        }
    }

    private void ResetUpgrades()
    {
        Game.data.upgrades.Clear();
        // Clearing upgrades only in memory would not survive a restart, so the data is saved.
        Game.data.Save();
    }

    private void OpenAll()
    {
        // Sets three stars on levels 0 through 34, creating a record for any level without one,
        // and refreshes the map after each level.
        for (int i = 0; i < 35; i++)
        {
            if (Game.data.starsPerLevel.FirstOrDefault(x => x.levelNumber == i) != null)
            {
                Game.data.starsPerLevel.First(x => x.levelNumber == i).stars = 3;
            }
            else
            {
                Game.data.starsPerLevel.Add(new StarsPerLevel { levelNumber = i, stars = 3 });
            }
            Game.ui.map.Refresh();
        }
        // Also grants 100000 coins and 10000 upgrade points.
        Game.playerCoins.add(100000);
        Game.playerUpgradePoints.add(10000);
    }

    private void onNotificationClick(bool isOn)
    {
        // The gray background follows the toggle: it shows when notifications are on.
        notificationGrayBG.SetActive(isOn);
        if (isOn)
        {
            Game.notificationManager.EnableNotifications();
        }
        else
        {
            Game.notificationManager.DisableNotifications();
        }

    }

    private void onLanguageSwitched(string languageName)
    {
        // Updates Game.language and the stored "language" preference to the same value.
        PlayerPrefs.SetString("language", Game.language = languageName);
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        // Puts the toggles back in line with the stored values each time the window is shown.
        muteSound.isOn = PlayerPrefs.GetInt("sound_enabled", 1) == 1;
        muteMusic.isOn = PlayerPrefs.GetInt("music_enabled", 1) == 1;
    }
}
