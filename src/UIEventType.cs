/*
 * The kinds of interface events UIMainController.NotifyActiveWindows sends to the open windows.
 */
public enum UIEventType
{
    AdsUpdated
}
