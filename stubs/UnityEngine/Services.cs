// Stand-in for Unity's scene manager and analytics service. Scenes are built by the builders that
// the start registers with Engine.RegisterScene; an analytics event is recorded and logged.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }

        internal static void RaiseSceneLoaded(string sceneName)
        {
            Debug.Log("Scene loaded: " + sceneName);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        private static readonly List<string> _events = new List<string>();

        public static IReadOnlyList<string> events { get { return _events; } }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            _events.Add(customEventName);
            Debug.Log("Analytics.CustomEvent " + customEventName);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Purchasing
{
}
