/*
 * Reads the saved activeEquipment value as an UnlockList bitmask and tests or edits it; each
 * setter writes straight back to Game.data as an ObscuredInt.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ActiveEquipmentManager
{
    public static UnlockList CurrentActiveEquipment
    {
        get
        {
            return (UnlockList)Game.data.activeEquipment.GetDecrypted();
        }
        set
        {
            Game.data.activeEquipment = (ObscuredInt)(int)value;
        }
    }


    public static int currentActiveInt
    {
        get
        {
            return Game.data.activeEquipment;
        }
    }

	/// <summary>
	/// True if any bit overlaps, so a mask of several items passes when only one of them is
	/// equipped.
	/// </summary>
	public static bool isEquiped(UnlockList activeEquipment)
	{
		return ((CurrentActiveEquipment & activeEquipment) != 0);
	}
	
	public static void equip(UnlockList activeEquipment)
	{
		CurrentActiveEquipment = CurrentActiveEquipment | activeEquipment;
	}
	
	public static void unEquip(UnlockList activeEquipment)
	{
		CurrentActiveEquipment = CurrentActiveEquipment & ~activeEquipment;
	}
}
