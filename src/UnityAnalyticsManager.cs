/*
 * Reports each event to Unity Analytics as a parameterless custom event named by
 * analyticsNameValue.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class UnityAnalyticsManager : MonoBehaviour , IAnalyticsWrapper
{
    public void SendEvent(AnalyticsEvent analyticsEvent)
    {
        Analytics.CustomEvent(analyticsEvent.analyticsNameValue);
    }
}
