/*
 * A single-method sink for analytics events, with one method to implement.
 */
using UnityEngine;

public interface IAnalyticsWrapper
{
    void SendEvent(AnalyticsEvent analyticsEvent);
}
