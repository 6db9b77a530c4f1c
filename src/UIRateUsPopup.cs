/*
 * The "RateUs" window that GameReminders opens after completed levels. The rate button remembers
 * the click (so the reminder stops), saves, opens the store page and closes the window.
 */
using Assets.Scripts.Core;

public class UIRateUsPopup : UIPopupWindow
{
    public void OnRateButtonClick()
    {
        StorageController storageController = MonoSingleton<StorageController>.Instance;
        storageController.Progress.EverClickRateUs = true;
        storageController.SaveAll(false);
        GameReminders.RateUsProcess();
        CloseWindow();
    }
}
