/*
 * Builds a flat, timestamped GameRecord of the player's current state, read from Game.data, the
 * coin and upgrade totals and the device id, and tagged with a record type and an action string.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[SerializeField]
public class GameRecord
{
    public int timestamp;
    public GameRecordType type;
    public int levelNumber;
    public string deviceId;
    public string action;
    public int coins;
    public int upgradePoints;
    public int rocket1;
    public int rocket2;
    public int emp;

    public int ranks;
    public int stars;
    public int totalCoins;
    public int totalUpgrades;

    public GameRecord()
    {

    }

    /// <summary>
    /// For levelNumberParam, rocket1Param and rocket2Param, zero means "not given": passing 0
    /// records the current map level or the current Rocket0/Rocket1 ammo instead, so an explicit
    /// zero cannot be recorded. The emp field always takes the current EMP ammo.
    /// </summary>
    public GameRecord(GameRecordType recordType, string actionParam, int levelNumberParam = 0, int coinsParam = 0, int upgradePointsParam = 0, int rocket1Param = 0, int rocket2Param = 0)
    {
        timestamp = UnixTimestamp.GetTotalSeconds();

        if (levelNumberParam == 0)
            levelNumber = Game.data.currentMapLevel;
        else
            levelNumber = levelNumberParam;

        type = recordType;
        deviceId = GameData.gameDeviceId;
        ranks = Game.data.earnedRanks;
        stars = Game.data.stars;
        totalCoins = Game.playerCoins.Amount;
        totalUpgrades = Game.playerUpgradePoints.Amount;

        if (rocket1Param == 0)
            rocket1 = Game.data.weaponsAmmo.getAmmoByType(WeaponType.Rocket0);
        else
            rocket1 = rocket1Param;

        if (rocket2Param == 0)
            rocket2 = Game.data.weaponsAmmo.getAmmoByType(WeaponType.Rocket1);
        else
            rocket2 = rocket2Param;

        emp = Game.data.weaponsAmmo.getAmmoByType(WeaponType.EMP);
        action = actionParam;
        coins = coinsParam;
        upgradePoints = upgradePointsParam;
    }
}
