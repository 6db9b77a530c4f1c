/*
 * Sends notifications through the game server as Facebook notifications, passing the title and a
 * delay in seconds.
 */
using UnityEngine;

public class FacebookNotificationsSystem : INotificationSystem
{
    public void CancelAllLocalNotifications()
    {
    }

    public void RegisterForNotifications()
    {
    }

    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        int delay = 0;
        // A scheduled time of zero or less means send with no delay.
        if (localNotification.scheduledTime > 0)
        {
            delay = localNotification.scheduledTime - DateTimeUtils.GetCurrentTime();
        }
        Assets.Scripts.Server.Server.Instance.SheduleFbNotification(localNotification.notificationTitle, delay);
    }
}
