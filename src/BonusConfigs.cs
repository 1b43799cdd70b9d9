/*
 * Holds reward, supply, ammo and score tuning values. Many of them come as min/max pairs or as
 * multipliers. Init fills the shared instance from the "BonusConfigs" resource through
 * Config.load.
 */
using UnityEngine;

public class BonusConfigs : Config<BonusConfigs> {
    public float levelRewardCoinsDeviation;
    public float levelRewardUpgradePointsDeviationMin;
    public float levelRewardUpgradePointsDeviationMax;
    public float repeatedLevelRewardsMultiplier;
    public int supplyInterval;
    public int coinsMin;
    public int coinsMax;
    public int upgradePointsMin;
    public int upgradePointsMax;
    public int basicRocketAmmoMin;
    public int basicRocketAmmoMax;
    public int freezerRocketAmmoMin;
    public int freezerRocketAmmoMax;
    public int minSupplyLevel;
    public int tutorialUPReward;

    public int firstBossDestructorRockets;
    public int singleHitScore;
    public int comboKillsPointsMultiplier;
    public float hitsInARowMultiplier;

    public static void Init() {
        load("BonusConfigs");
    }
}
