/*
 * Shows a rank reward's weapon icon and its ammo gain as a plus-prefixed count, mapping the weapon
 * key "emp" to a shared sprite name.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankAmmoReward : MonoBehaviour {
    [SerializeField] Image _weaponIcon;
    [SerializeField] Text _ammoText;

    public void Init(string weapon, int ammo)
    {
        if (weapon == "emp")
            weapon = StringConstants.EMP_AVATAR_SPRITENAME;
        _weaponIcon.sprite = SpriteHolder.GetSprite(weapon);
        _ammoText.text = "+" + ammo;
    }
}
