/*
 * Aid-box pickup that lives for its weapon's reload time plus RemoveTimer seconds and plays the
 * aid-kit sound once, when that weapon finishes reloading.
 */
using UnityEngine;

public class AidBoxProjectile : Projectile
{

    public const int RemoveTimer = 7;

    private bool _activated;
    private float livingTime;

    public void Init(IWeapon weaponParam)
    {
        weapon = weaponParam;
        livingTime = weaponParam.getMaxCooldown() + RemoveTimer;


        Game.TrueLevelManager.leftOverAidBoxes.Add( weapon );
        
    }


    protected override void Update()
    {
        if (Game.pause) {
            return;
        }

        if (livingTime > 0)
        {
            livingTime -= Time.deltaTime;
        } else
        {
            Destroy(gameObject);
        }
        
        // Progress drops from 1 just after firing to 0 once reloaded; e.g. a 10 s cooldown gives a
        // 17 s life and the sound near 10 s.
        float coef = weapon.getCooldown01();

        if (coef <= 0 && !_activated) {
            _activated = true;
            Game.sound.PlaySound( TapSfxType.AidKit );
        }
    }

    private void Reset()
    {
        weaponType = WeaponType.AidBox0;
    }

}
