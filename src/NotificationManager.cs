/*
 * Wraps the UTNotifications Manager to schedule and cancel local notifications, gated by an on/off
 * setting kept in PlayerPrefs. Init copies that setting into isEnabled, subscribes to clicks and
 * initializes the plugin, and clicked notifications are collected in the notifications list.
 * Enabling or disabling updates both the flag and the stored setting, and disabling also cancels
 * everything already scheduled.
 */
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;

public class NotificationManager : MonoBehaviour
{

    public const string NOTIFICATIONS_ENABLED = "notifications_enabled";

    public bool isEnabled { get; private set; }

    public static bool NotificationsIsOn
    {
        // A missing key reads as 1, so notifications are on by default.
        get { return PlayerPrefs.GetInt(NOTIFICATIONS_ENABLED, 1) > 0; }
        private set { PlayerPrefs.SetInt(NOTIFICATIONS_ENABLED, value == true ? 1 : 0); }
    }

    public List<UTNotifications.ReceivedNotification> notifications = new List<UTNotifications.ReceivedNotification>();

    public NotificationManager Init()
    {
        isEnabled = NotificationsIsOn;

        Manager.Instance.OnNotificationClicked += OnNotificationClicked;
        Initialize();
        return this;
    }

    protected void Initialize()
    {
        Manager manager = Manager.Instance;


        bool initialized = manager.Initialize(false, 0, false);

        Debug.Log("UTNotifications Initialize: " + initialized);

        manager.NotificationsEnabled();

        // Clears the app icon badge at startup.
        manager.SetBadge(0);
    }

    protected void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
    {
        notifications.Add(notification);
    }

    public void CancelNotification(int id)
    {
        Manager.Instance.CancelNotification(id);
    }

    /// <summary>
    /// Cancels any notification with the same id first, so scheduling again replaces it; while
    /// disabled the call still cancels but schedules nothing.
    /// </summary>
    public void SendLocal(int time, string title, string text, int id)
    {
        Manager.Instance.CancelNotification(id);

        if (isEnabled)
            Manager.Instance.ScheduleNotification(time, title, text, id);
    }

    public void EnableNotifications()
    {
        isEnabled = true;
        NotificationsIsOn = true;
    }

    public void DisableNotifications()
    {
        isEnabled = false;
        NotificationsIsOn = false;
        Manager.Instance.CancelAllNotifications();
    }

    private void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
    {
    }

}
