/*
 * Schedules local notifications on Android through the Area730 plugin, giving each one a fresh id
 * kept in PlayerPrefs.
 */
using Area730.Notifications;
using UnityEngine;

public class AndroidNotificationSystem : INotificationSystem
{
    private const string PP_ANDROID_LAST_NOTIFICATION_ID = "AndroidLastNotificationId";

    public void CancelAllLocalNotifications()
    {
        AndroidNotifications.cancelAll();
    }

    public void RegisterForNotifications()
    {
    }

    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        var notificatiion = new NotificationBuilder(GetNextId(), localNotification.notificationTitle,
            localNotification.notificationText);
        // Times are in seconds, so multiplying the difference by 1000 gives milliseconds: a time
        // 90 seconds ahead becomes a delay of 90000.
        var delay = (localNotification.scheduledTime - DateTimeUtils.GetCurrentTime());
        notificatiion.setDelay(delay * 1000L);
        notificatiion.setSmallIcon("ic_stat_small");
        notificatiion.setLargeIcon("ic_stat_large2");
        AndroidNotifications.scheduleNotification(notificatiion.build());
    }

    /// <summary>
    /// Returns 1 the first time, then one more than the last stored id, so ids stay distinct across
    /// sessions.
    /// </summary>
    private int GetNextId()
    {
        var id = 1;
        if (PlayerPrefs.HasKey(PP_ANDROID_LAST_NOTIFICATION_ID))
        {
            id = PlayerPrefs.GetInt(PP_ANDROID_LAST_NOTIFICATION_ID);
            id++;
        }
        PlayerPrefs.SetInt(PP_ANDROID_LAST_NOTIFICATION_ID, id);
        return id;
    }
}
