/*
 * Keeps the available armory items as an UnlockList bitmask in Game.data.availableArmory,
 * addressed by flag value or by bit index, where index n means 1 << n.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Linq;

public class AvailableArmoryManager : MonoBehaviour
{
    public static UnlockList CurrentAvailableArmory
	{
		get
		{
            return (UnlockList)Game.data.availableArmory.GetDecrypted();
		}
		set
		{
            Game.data.availableArmory = (ObscuredInt)(int)value;
		}
	}
	
	public static bool isAvailable(int armory)
	{
        return isAvailable((UnlockList)(1 << armory));
	}
	
    public static bool isAvailable(UnlockList armory)
	{
        return ((CurrentAvailableArmory & armory) != 0);
	}

    /// <summary>
    /// Only the first weapon whose unlockingLevel equals levelNumber is made available, and its
    /// unlockIndex is returned; with no match nothing changes and -1 comes back.
    /// </summary>
    public static int makeAvailable(int levelNumber) {
        var weapons = (
            from weapon
            in Config<WeaponsConfig>.instance.allWeapons
            where weapon.unlockingLevel == levelNumber
            select weapon
        ).ToList();

        foreach (var weapon in weapons) {
            setAvailable(weapon.unlockIndex);
            return weapon.unlockIndex;
        }
        return -1;
    }

    public static void setAvailable(UnlockList armory) {
		CurrentAvailableArmory = CurrentAvailableArmory | armory;
	}

	public static void setAvailable(int armory) {
		setAvailable((UnlockList)(1 << armory));
	}

}
