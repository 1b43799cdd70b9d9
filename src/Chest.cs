/*
 * Rolls a random bonus of coins, upgrade points and rocket ammo from the bonus config and credits
 * it to the player as soon as it is constructed. Freezer rocket ammo is rolled and granted only
 * while Unlock02 is unlocked; otherwise it stays zero.
 */
using UnityEngine;

public class Chest : MonoBehaviour
{
    public Chest(float multiplier = 1)
    {
        coins = getRandomRangeReward(Config<BonusConfigs>.instance.coinsMin,
            Config<BonusConfigs>.instance.coinsMax);
        upgradePoints = getRandomRangeReward(Config<BonusConfigs>.instance.upgradePointsMin,
            Config<BonusConfigs>.instance.upgradePointsMax);
        basicRocketAmmo = getRandomRangeReward(Config<BonusConfigs>.instance.basicRocketAmmoMin,
            Config<BonusConfigs>.instance.basicRocketAmmoMax);
        if (UnlockManager.isUnlocked(UnlockList.Unlock02))
        {
            freezerRocketAmmo = getRandomRangeReward(Config<BonusConfigs>.instance.freezerRocketAmmoMin,
                Config<BonusConfigs>.instance.freezerRocketAmmoMax);
        }

        // The amounts are credited inside the constructor, so each later openChest call adds the
        // same amounts again.
        openChest();
    }

    public int coins { get; private set; }
    public int upgradePoints { get; private set; }
    public int basicRocketAmmo { get; private set; }
    public int freezerRocketAmmo { get; private set; }

    private int getRandomRangeReward(int minReward, int maxReward, float multiplier = 1f)
    {
        // The int overload of Random.Range excludes the maximum, and the scaled roll is rounded
        // up. With min 5, max 10 and multiplier 1.5, a roll of 7 gives 10.5, which becomes 11.
        return Mathf.CeilToInt(Random.Range(minReward, maxReward) * multiplier);
    }

    public void openChest()
    {
        Game.playerCoins.add(coins);
        Game.playerUpgradePoints.add(upgradePoints);
        Game.data.weaponsAmmo.AddAmmo(WeaponType.Rocket0, basicRocketAmmo);
        // Matches the check in the constructor, so freezer ammo is added only when it was rolled.
        if (UnlockManager.isUnlocked(UnlockList.Unlock02))
        {
            Game.data.weaponsAmmo.AddAmmo(WeaponType.Rocket1, freezerRocketAmmo);
        }
        Game.UpdateResources();
    }
}
