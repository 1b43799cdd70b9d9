/*
 * Looks up the modifier property that belongs to a given stat.
 */
using UnityEngine;

public interface IModPropertyHolder
{
    ModProperty GetModProperty(ModStats stat);
}
