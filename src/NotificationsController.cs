/*
 * Builds the game's local reminders and hands them to a notification system, which is the Android
 * one here. Creating the controller registers with that system and cancels everything scheduled
 * earlier, so calling ScheduleAllLocalNotifications afterwards leaves exactly one fresh set. Each
 * reminder type reads game state at call time: the heart timer, quests being built, the reward
 * days from game settings and pets waiting between meals.
 */
using Assets.Scripts.Quests;
using Assets.Scripts.Server;

public class NotificationsController
{
    private INotificationSystem _notificationSystem;

    /// <summary>
    /// Cancels every pending notification as soon as the controller is built, before anything new
    /// is scheduled.
    /// </summary>
    public NotificationsController()
    {
        _notificationSystem = GetNotificationSystem();
        if (_notificationSystem != null)
        {
            _notificationSystem.RegisterForNotifications();
            _notificationSystem.CancelAllLocalNotifications();
        }
    }

    public void ScheduleAllLocalNotifications()
    {
        ScheduleHeartsRecoveryNotifications();
        ScheduleBuildingsNotifications();
        ScheduleMissingForNDaysNotifications();
        SchedulePetNotifications();
    }

    /// <summary>
    /// All scheduling goes through here; with no system, nothing is sent.
    /// </summary>
    public void ScheduleLocalNotification(LocalNotification localNotification)
    {
        if (_notificationSystem != null)
        {
            _notificationSystem.ScheduleLocalNotification(localNotification);
        }
    }

    public void CancelAllLocalNotifications()
    {
        if (_notificationSystem != null)
        {
            _notificationSystem.CancelAllLocalNotifications();
        }
    }

    /// <summary>
    /// Always returns the Android system, so the null checks elsewhere never skip a call here.
    /// </summary>
    private INotificationSystem GetNotificationSystem()
    {
        return new AndroidNotificationSystem();
    }

    private void ScheduleHeartsRecoveryNotifications()
    {
        int timeToNextHeart;
        // Schedules only while a heart is still pending; the out value goes into scheduledTime
        // unchanged.
        if (GameController.Instance.IsWaitingForNextHeart(out timeToNextHeart))
        {
            var notification = new LocalNotification
            {
                notificationTitle = Language.Get("HeartsRecovered.Title", "Notifications"),
                notificationText = Language.Get("HeartsRecovered.Text", "Notifications"),
                scheduledTime = timeToNextHeart,
            };
            ScheduleLocalNotification(notification);
        }
    }

    private void ScheduleBuildingsNotifications()
    {
        if (!QuestSystem.HasInstance) return;
        var questSystem = QuestSystem.Instance;
        foreach (var quest in questSystem.AllQuests.Values)
        {
            // Only quests still under construction with time left get a reminder, timed at the
            // quest's end time.
            if (quest.Status != Quest.State.Building)
            {
                continue;
            }
            var remainiTime = quest.GetRemainingTime();
            if (remainiTime <= 0)
            {
                continue;
            }
            var notification = new LocalNotification
            {
                notificationTitle = Language.Get("BuildingRepaired.Title", "Notifications"),
                notificationText = Language.Get("BuildingRepaired.Text", "Notifications"),
                scheduledTime = quest.GetEndTime(),
            };
            ScheduleLocalNotification(notification);
        }
    }

    private void ScheduleMissingForNDaysNotifications()
    {
        foreach (var rewardDay in ResourceManager.GetGameSettings().rewardDays)
        {
            ScheduleMissingForNDaysNotification(rewardDay);
        }
    }   

    private void ScheduleMissingForNDaysNotification(int rewardDay)
    {
        // Converts days to seconds: a reward day of 3 schedules the reminder 259200 seconds from
        // now.
        var scheduledTimeFromNow = rewardDay*24*60*60;
        var notification = new LocalNotification
        {
            notificationTitle = Language.Get("MissingForNDays.Title", "Notifications"),
            notificationText = Language.Get("MissingForNDays.Text", "Notifications"),
            scheduledTime = DateTimeUtils.GetCurrentTime() + scheduledTimeFromNow
        };
        ScheduleLocalNotification(notification);
    }

    private void SchedulePetNotifications()
    {
        if (GameController.Instance.MagicBox == null) return;

        foreach (var pet in GameController.Instance.MagicBox.GetAllPetAnimals())
        {
            // Only pets waiting between meals qualify; the next meal is due at LastEatTime plus
            // TimeBetweenEating.
            if (pet.CurrentEatState == PetAnimal.EatState.BetweenEating)
            {
                // Example: a pet that last ate at 1000, with 3600 between meals, checked at 2000,
                // gives 2600 seconds, so the reminder lands at 4600.
                var time = pet.LastEatTime + pet.TimeBetweenEating - DateTimeUtils.GetCurrentTime();
                if (time > 0)
                {
                    var notification = new LocalNotification
                    {
                        notificationTitle = Language.Get("FeedPet.Title", "Notifications"),
                        notificationText = Language.Get("FeedPet.Text", "Notifications"),
                        scheduledTime = DateTimeUtils.GetCurrentTime() + time
                    };
                    ScheduleLocalNotification(notification);
                }
            }
        }
    }

    /// <summary>
    /// Fires one minute from now, using the heart texts.
    /// </summary>
    private void ScheduleTestNotification()
    {
        const int time = 60;
        var notification = new LocalNotification
        {
            notificationTitle = Language.Get("HeartsRecovered.Title", "Notifications"),
            notificationText = Language.Get("HeartsRecovered.Text", "Notifications"),
            scheduledTime = DateTimeUtils.GetCurrentTime() + time
        };
        ScheduleLocalNotification(notification);
    }

}
