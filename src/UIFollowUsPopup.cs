/*
 * The "FollowUs" window that GameReminders opens after completed levels. The follow button
 * remembers the click (so the reminder stops), grants GameSettings.follow_us_reward_value coins,
 * opens the game's page (through the Facebook app when present) and closes the window.
 */
using Assets.Scripts.Core;

public class UIFollowUsPopup : UIPopupWindow
{
    /// <summary>The page to follow, set on the window.</summary>
    public string pageUrl;

    public void OnFollowButtonClick()
    {
        StorageController storageController = MonoSingleton<StorageController>.Instance;
        storageController.Progress.EverClickFollowUs = true;
        MonoSingleton<GameController>.Instance.AddRewardCoins(ResourceManager.GetGameSettings().follow_us_reward_value);
        AppUtils.OpenLinkInNewTab(pageUrl, true);
        CloseWindow();
    }
}
