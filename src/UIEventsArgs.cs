/*
 * An interface event sent to the open windows through UIMainController.NotifyActiveWindows.
 */
public class UIEventsArgs
{
    public UIEventType eventType;
}
