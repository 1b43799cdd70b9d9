/*
 * A UIWindow whose OnShowing override is empty and does not call the base version.
 */
using UnityEngine;

public class UIWindowWithoutAnalytics : UIWindow
{
	protected override void OnShowing(){}
}
