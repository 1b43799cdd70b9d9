/*
 * Runs one weapon button in the HUD: its icon, ammo count, cooldown fill, selection toggle, a
 * tap-to-show unlock hint for locked weapons, and a bump animation on the icon. init must supply
 * the weapon before the slot is enabled, since OnEnable, reset and Start all read it. Update plays
 * the bump at any time, but it ticks the weapon and refreshes ammo and cooldown only while the
 * current level is in progress. Selecting the slot raises the static onChangeWeapon event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponSlot : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve bumbCurve;
    [SerializeField]
    private Button hintButton;
    [SerializeField]
    private Text hintText;

    [SerializeField]
    private Text Ammo;

    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    private Image CooldownImage;

    [SerializeField]
    private Image Icon;

    /// <summary>
    /// Static, so one handler receives selections from every slot.
    /// </summary>
    public static event WeaponCallback onChangeWeapon;

    private const int AMMO_TEXT_SIZE = 50;
    private const int INFINITY_AMMO_TEXT_SIZE = 60;

    private float bumbTime;
    private bool isBumping;
    private bool isReloading;
    private RectTransform avatarRect;
    private Vector3 bumbScale;
    private IWeapon weapon;

    public IWeapon Weapon
    {
        get
        {
            return weapon;
        }
    }

    void Start()
    {
        avatarRect = Icon.GetComponent<RectTransform>();
        bumbScale = new Vector3();

        // Unlocked weapons lose the hint for good; locked ones get the unlock-level text and a
        // button that reveals its panel.
        if (UnlockManager.isUnlocked(weapon.getUnlockIndex()))
        {
            Destroy(hintButton.gameObject);
            Destroy(hintText.gameObject);
        }
        else
        {
            hintText.text = string.Format(STRING.Get(StringIDs.unlock_level_hud.ToString()), "\n", weapon.getUnlockLevel());
            hintButton.onClick.AddListener(() =>
            {
                hintText.transform.parent.gameObject.gameObject.SetActive(true);
            });

            // Only the "special" group moves its hint panel, to the bottom-left anchor with a
            // top-left pivot and x at zero.
            if (weapon.statisticsGroup != "special")
                return;
            RectTransform rect = hintText.transform.parent.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0, 1);
            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
        }
    }

    public void OnSelect(bool selected)
    {
        // Toggles also report deselection, but only the selected state raises the event.
        if (selected && onChangeWeapon != null)
        {
            onChangeWeapon(weapon);
        }
    }

    public void startBumping()
    {
        bumbTime = 0;
        isBumping = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The bump runs until the time of the curve's last key, scaling the icon's x and y by the
        // curve value.
        if (isBumping && bumbTime < bumbCurve.keys[bumbCurve.keys.Length - 1].time)
        {
            bumbTime += Time.deltaTime;
            bumbScale.x = bumbScale.y = bumbCurve.Evaluate(bumbTime);
            avatarRect.localScale = bumbScale;
        }
        // The bump above still runs outside a level; the ammo and cooldown updates below need a
        // level in progress.
        if (Game.TrueLevelManager.currentLevel == null || Game.TrueLevelManager.currentLevel.state() != LevelState.InProgress)
            return;
        if (Game.TrueLevelManager.currentLevel.getConfig().levelType == LevelType.Endless)
            Ammo.text = "∞";
        else
            Ammo.text = weapon == null || weapon.getAmmo() == -1 ? "0" : weapon.getAmmo().ToString();
        weapon.Update(Time.deltaTime);
        // With ammo left, or at -1, the fill follows the weapon's cooldown; at 0 ammo or below the
        // fill stays full.
        CooldownImage.fillAmount = (weapon.getAmmo() > 0 || weapon.getAmmo() == -1) ? weapon.getCooldown01() : 1;
        toggle.interactable = !(weapon.getAmmo() == 0);
    }

    void OnEnable()
    {
        // Handles a weapon unlocked while the slot was disabled; the null checks skip hints
        // already destroyed by Start.
        if (UnlockManager.isUnlocked(weapon.getUnlockIndex()) && hintButton != null && hintText != null)
        {
            Destroy(hintButton.gameObject);
            Destroy(hintText.gameObject);
        }
        bumbTime = 0f;
        isBumping = false;
        reset();
    }

    void reset()
    {
        // Endless levels use the larger font for the "∞" sign: 60 instead of 50.
        Ammo.fontSize = Game.TrueLevelManager.currentLevel.getConfig().levelType == LevelType.Endless ? INFINITY_AMMO_TEXT_SIZE : AMMO_TEXT_SIZE;
        if (weapon == null)
        {
            return;
        }
        // An ammo value of -1 leaves the text as it was.
        if (weapon.getAmmo() != -1)
        {
            Ammo.text = weapon.getAmmo().ToString();
        }
        CooldownImage.fillAmount = 0f;
    }

    public void init(IWeapon weaponParam)
    {
        weapon = weaponParam;
        CooldownImage.gameObject.SetActive(weapon.isUnlocked());
        // Locked weapons show the "question mark" sprite, and their cooldown image is hidden.
        Icon.sprite = SpriteHolder.GetSprite(weapon.isUnlocked() ? weapon.icon : "question mark");
        Icon.preserveAspect = true;
    }
}
