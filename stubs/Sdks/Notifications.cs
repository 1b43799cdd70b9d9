// Stand-in for the UTNotifications SDK's Manager: local notifications are recorded as scheduled
// or cancelled and logged; nothing is shown by a system.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public string title;
        public string text;
        public int id;
    }

    public class ScheduledNotification
    {
        public int triggerInSeconds;
        public string title;
        public string text;
        public int id;
    }

    public class Manager
    {
        private static Manager _instance;

        public static Manager Instance { get { return _instance ?? (_instance = new Manager()); } }

        public bool m_initialized;
        public int badge;
        public readonly Dictionary<int, ScheduledNotification> scheduled = new Dictionary<int, ScheduledNotification>();

        public event Action<ReceivedNotification> OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            m_initialized = true;
            return true;
        }

        /// <summary>
        /// Always true in this stub, whereas the real Manager reports whether the user allows
        /// notifications for the app.
        /// </summary>
        public bool NotificationsEnabled() { return true; }

        public void SetBadge(int bandgeNumber) { badge = bandgeNumber; }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            scheduled[id] = new ScheduledNotification { triggerInSeconds = triggerInSeconds, title = title, text = text, id = id };
            Debug.Log("Notification scheduled " + id + " in " + triggerInSeconds + " s: " + title + " / " + text);
        }

        public void CancelNotification(int id)
        {
            scheduled.Remove(id);
            Debug.Log("Notification cancelled " + id);
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
            Debug.Log("Notifications cancelled: all");
        }
    }
}
