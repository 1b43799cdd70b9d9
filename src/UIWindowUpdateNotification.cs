/*
 * Window with an empty back-click handler that skips the base window's handling.
 */
using UnityEngine;

public class UIWindowUpdateNotification : UIWindow
{

    protected override void OnInitialize()
    {
        base.OnInitialize();
    }

    protected override void OnBackClick()
    {

    }
}
