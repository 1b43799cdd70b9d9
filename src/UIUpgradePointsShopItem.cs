/*
 * Holds a Click callback, null by default, that receives this item.
 */
using UnityEngine;

public class UIUpgradePointsShopItem : MonoBehaviour
{
	public System.Action< UIUpgradePointsShopItem > Click = null;
}
