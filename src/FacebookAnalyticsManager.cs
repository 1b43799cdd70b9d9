/*
 * Logs each analytics event to Facebook App Events under its combined name. Int and float payloads
 * are passed as the numeric value, other events pass none, and the rendered text is always
 * attached as a "value" parameter.
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections.Generic;

public class FacebookAnalyticsManager : MonoBehaviour ,IAnalyticsWrapper
{
    public void SendEvent(AnalyticsEvent analyticsEvent)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters["value"] = analyticsEvent.value;

        if (analyticsEvent.EventType == EEventyType.Float)
        {
            FB.LogAppEvent(analyticsEvent.analyticsNameValue, analyticsEvent.FloatValue, eventParameters);
        }
        else if(analyticsEvent.EventType == EEventyType.Int)
        {
            FB.LogAppEvent(analyticsEvent.analyticsNameValue, analyticsEvent.IntValue, eventParameters);
        }
        else
        {
            FB.LogAppEvent(analyticsEvent.analyticsNameValue, null, eventParameters);
        }
    }
}
