using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Armory card of one weapon or module. An unlocked card opens the upgrade window; a card that is
/// available but still locked opens the unlock popup; an unavailable one does nothing.
/// </summary>
public class UIArmoryCard : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private GameObject _lock;
    [SerializeField]
    private GameObject _availableMark;

    private WeaponConfig _config;

    public CardState cardState { get; private set; }

    public void Init(WeaponConfig config)
    {
        _config = config;
        name = config.weaponName;
        _icon.sprite = SpriteHolder.GetSprite(config.icon);
        _name.text = STRING.Get(config.weaponName);
        _button.onClick.AddListener(OnClick);
        Refresh();
    }

    /// <summary>
    /// Unlocked when its unlock bit is set, Available when its level has made it available,
    /// Unavailable otherwise.
    /// </summary>
    public void Refresh()
    {
        if (UnlockManager.isUnlocked(_config.unlockIndex))
        {
            cardState = CardState.Unlocked;
        }
        else if (AvailableArmoryManager.isAvailable(_config.unlockIndex))
        {
            cardState = CardState.Available;
        }
        else
        {
            cardState = CardState.Unavailable;
        }

        _lock.SetActive(cardState != CardState.Unlocked);
        _availableMark.SetActive(cardState == CardState.Available);
        _button.interactable = cardState != CardState.Unavailable;
    }

    private void OnClick()
    {
        if (cardState == CardState.Unlocked)
        {
            Game.ui.armoryUpgrade.Show(_config);
        }
        else if (cardState == CardState.Available)
        {
            Game.ui.unlockPopup.Show(_config, null, null);
        }
    }
}
