/*
 * A device's local-notification service as NotificationsController uses it: register once,
 * schedule a notification for its absolute send time, cancel everything scheduled.
 */
public interface INotificationSystem
{
    void RegisterForNotifications();

    void ScheduleLocalNotification(LocalNotification localNotification);

    void CancelAllLocalNotifications();
}
