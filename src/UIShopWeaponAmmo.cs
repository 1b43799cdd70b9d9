/*
 * Shows a weapon's ammo count from Game.data.weaponsAmmo, with a faded overlay while its unlock is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopWeaponAmmo : MonoBehaviour {

    [SerializeField] TextCounter _textCounter;
    [SerializeField] Text _ammo;
    [SerializeField] WeaponType weapon;
    [SerializeField] UnlockList unlock;
    [SerializeField] GameObject fadedOverlay;
    [SerializeField] Animator animator;

    public void Awake()
    {
        _ammo.text = Game.data.weaponsAmmo.getAmmoByType(weapon).ToString();
    }

    public void refreshTextCounter(bool isSilent = false)
    {
        if (isSilent)
        {
            // A silent refresh sets the counter without the "bump" animation; OnEnable uses it so
            // reopening shows the count without animating.
            _textCounter.RefreshSilently(Game.data.weaponsAmmo.getAmmoByType(weapon));
        }
        else
        {
            animator.SetTrigger("bump");
            _textCounter.Refresh(Game.data.weaponsAmmo.getAmmoByType(weapon));
        }
    }

    private void OnEnable()
    {
        refreshTextCounter(true);

        fadedOverlay.SetActive(!UnlockManager.isUnlocked(unlock));
    }

    public void reveal()
    {
        // Rechecks the overlay without touching the counter.
        fadedOverlay.SetActive(!UnlockManager.isUnlocked(unlock));
    }
}
