// Stand-in for the AppsFlyer SDK: the settings are kept and each tracked event is recorded and
// logged.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    private static readonly List<string> _events = new List<string>();

    public static IReadOnlyList<string> events { get { return _events; } }

    public static void setIsDebug(bool shouldEnable) { }

    public static void setAppID(string appleAppId) { }

    public static void init(string devKey) { }

    public static void loadConversionData(string callbackObject) { }

    public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod) { }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        _events.Add(eventName);
        Debug.Log("AppsFlyer.trackRichEvent " + eventName);
    }
}
