/*
 * Forwards analytics events to the AppsFlyer SDK as rich events and, while the component is
 * active, sends the Android app to the background when Escape is pressed. Init configures the SDK
 * and returns this component so the call can be chained.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class AppsFlyerAnalyticsManager : MonoBehaviour, IAnalyticsWrapper
{
    private bool tokenSent = false;

    public AppsFlyerAnalyticsManager Init()
    {
        AppsFlyer.setIsDebug(true);
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.loadConversionData("StartUp");
        AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
        return this;
    }

    public void SendEvent(AnalyticsEvent analyticsEvent)
    {
        string eventName = analyticsEvent.analyticsNameValue;
        Dictionary<string, string> eventParameters = new Dictionary<string, string>();
        // The event goes out under its combined name with one parameter keyed by the bare name,
        // e.g. "level_3" with {"level": "3"}.
        eventParameters.Add(analyticsEvent.EventName, analyticsEvent.value);
        AppsFlyer.trackRichEvent(eventName, eventParameters);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape is the Android back key; moving the task to the back keeps the app running
            // instead of closing it, and the using blocks dispose the Java handles.
            using (AndroidJavaClass class_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject obj_Activity = class_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call<bool>("moveTaskToBack", true);
            }
        }
    }
}
