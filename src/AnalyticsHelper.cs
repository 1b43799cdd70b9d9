/*
 * Fans each AnalyticsEvent out to every registered IAnalyticsWrapper in registration order.
 * Registration ignores duplicates, so a wrapper receives each event once.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class AnalyticsHelper
{
    private List<IAnalyticsWrapper> _analyticsWrappers = new List<IAnalyticsWrapper>();

    public void RegisterAnalytics(IAnalyticsWrapper analyticsWrapper)
    {
        if (!_analyticsWrappers.Contains(analyticsWrapper))
        {
            _analyticsWrappers.Add(analyticsWrapper);
        }
    }

    public void UnregisterAnalytics(IAnalyticsWrapper analyticsWrapper)
    {
        if (_analyticsWrappers.Contains(analyticsWrapper))
        {
            _analyticsWrappers.Remove(analyticsWrapper);
        }
    }

    public void SendEvent(AnalyticsEvent analyticsEvent)
    {
        // The wrapper list must not change while this loop runs, or the List enumerator throws
        // InvalidOperationException.
        foreach (IAnalyticsWrapper analyticsWrapper in _analyticsWrappers)
        {
            analyticsWrapper.SendEvent(analyticsEvent);
        }
    }
}
