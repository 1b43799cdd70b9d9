/*
 * Stores unlock state as an UnlockList bitmask in Game.data.unlocks and maps unlock flags to name
 * strings and weapon types. The static constructor fills both dictionaries once, before the class
 * is first used. The query and edit methods test, set and clear bits, and take either a flag value
 * or a bit index.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public static class UnlockManager
{
    /// <summary>
    /// Holds only the keys added in the static constructor; Unlock14 has a name but no weapon type.
    /// </summary>
    public static Dictionary<UnlockList, string> unlockNames = new Dictionary<UnlockList, string>();
    public static Dictionary<UnlockList, WeaponType> unlockWeaponTypes = new Dictionary<UnlockList, WeaponType>();

    static UnlockManager()
    {
        unlockNames.Add(UnlockList.Unlock01, StringConstants.UNLOCK_01);
        unlockNames.Add(UnlockList.Unlock02, StringConstants.UNLOCK_02);
        unlockNames.Add(UnlockList.Unlock03, StringConstants.UNLOCK_03);
        unlockNames.Add(UnlockList.Unlock04, StringConstants.UNLOCK_04);
        unlockNames.Add(UnlockList.Unlock05, StringConstants.UNLOCK_05);
        unlockNames.Add(UnlockList.Unlock06, StringConstants.UNLOCK_06);

        
        unlockNames.Add(UnlockList.Unlock10, StringConstants.UNLOCK_10);
        unlockNames.Add(UnlockList.Unlock11, StringConstants.UNLOCK_11);
        unlockNames.Add(UnlockList.Unlock12, StringConstants.UNLOCK_12);
        unlockNames.Add(UnlockList.Unlock13, StringConstants.UNLOCK_13);
        unlockNames.Add(UnlockList.Unlock14, StringConstants.UNLOCK_14);

        unlockWeaponTypes.Add(UnlockList.Unlock01, WeaponType.Rocket0);
        unlockWeaponTypes.Add(UnlockList.Unlock02, WeaponType.Rocket1);
        unlockWeaponTypes.Add(UnlockList.Unlock03, WeaponType.Rocket2);
        unlockWeaponTypes.Add(UnlockList.Unlock04, WeaponType.EMP);
        unlockWeaponTypes.Add(UnlockList.Unlock05, WeaponType.Tornado);
        unlockWeaponTypes.Add(UnlockList.Unlock06, WeaponType.NukeBomb0);

        unlockWeaponTypes.Add(UnlockList.Unlock10, WeaponType.Shield);
        unlockWeaponTypes.Add(UnlockList.Unlock11, WeaponType.Minigun);
        unlockWeaponTypes.Add(UnlockList.Unlock12, WeaponType.Radar);
        unlockWeaponTypes.Add(UnlockList.Unlock13, WeaponType.Terminator);
        
    }

    public static UnlockList currentUnlock
	{
		get
		{
            return (UnlockList)Game.data.unlocks.GetDecrypted();
        }
		set
		{
            Game.data.unlocks = (ObscuredInt)(int)value;
		}
	}


    public static int currentUnlockInt {
        get {
            return Game.data.unlocks;
        }
    }
	
	/// <summary>
	/// Index n tests 1 &lt;&lt; n; C# uses only the low five bits of the shift count, so 32 behaves
	/// like 0.
	/// </summary>
	public static bool isUnlocked(int unlockIndex)
	{
        return isUnlocked((UnlockList)(1 << unlockIndex));
	}
	
    /// <summary>
    /// True if any bit overlaps, so a combined mask passes when one of its items is unlocked.
    /// </summary>
    public static bool isUnlocked(UnlockList unlock) 
	{
        return ((currentUnlock & unlock) != 0);
	}
	
    public static void setUnlock(UnlockList unlock)
	{
		currentUnlock = currentUnlock | unlock;
	}
	
    /// <summary>
    /// Clearing a bit that is not set leaves the mask unchanged.
    /// </summary>
    public static void unsetUnlock(UnlockList unlock)
	{
		currentUnlock = currentUnlock & ~unlock;
	}
}
