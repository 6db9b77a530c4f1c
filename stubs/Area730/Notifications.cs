// Stand-in for the Area730 Android local-notifications plugin (Area730.Notifications). Nothing is
// shown: scheduled notifications are logged and kept, with their delay, in
// AndroidNotifications.Scheduled (tests read it); cancelAll empties it.
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification)
        {
            Scheduled.Add(notification);
            Debug.Log("Notification " + notification.Id + " in " + notification.DelayMs + " ms: " + notification.Title + " - " + notification.Body);
        }

        /// <summary>
        /// Only empties the Scheduled list, while the plugin's cancelAll cancels the notifications
        /// already scheduled on the device, which this stub never creates.
        /// </summary>
        public static void cancelAll()
        {
            Scheduled.Clear();
        }
    }

    public class NotificationBuilder
    {
        private readonly Notification _notification = new Notification();

        public NotificationBuilder(int id, string title, string body)
        {
            _notification.Id = id;
            _notification.Title = title;
            _notification.Body = body;
        }

        public NotificationBuilder setDelay(long delayMs)
        {
            _notification.DelayMs = delayMs;
            return this;
        }

        public NotificationBuilder setSmallIcon(string iconName)
        {
            _notification.SmallIcon = iconName;
            return this;
        }

        public NotificationBuilder setLargeIcon(string iconName)
        {
            _notification.LargeIcon = iconName;
            return this;
        }

        public Notification build()
        {
            return _notification;
        }
    }

    public class Notification
    {
        public int Id { get; internal set; }
        public string Title { get; internal set; }
        public string Body { get; internal set; }
        public long DelayMs { get; internal set; }
        public string SmallIcon { get; internal set; }
        public string LargeIcon { get; internal set; }
    }
}
