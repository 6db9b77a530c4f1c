/// <summary>
/// One notification: its title, its text and its absolute send time in seconds.
/// </summary>
public class LocalNotification
{
    public string notificationTitle;
    public string notificationText;
    public int scheduledTime;
}
