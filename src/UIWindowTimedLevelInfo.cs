/*
 * A level info window with no additions; all behavior is inherited from UIWindowLevelInfo.
 */
using UnityEngine;

public class UIWindowTimedLevelInfo : UIWindowLevelInfo
{
}
