/*
 * The "FacebookReminder" window that FacebookActions opens after won levels for a player not logged
 * in. The login button closes it and logs in to Facebook with the one-time coin reward
 * (GameSettings.facebook_login_reward_coins, granted once per player by GameController.AddFbRewardCoins).
 */
public class UIFacebookReminderPopup : UIPopupWindow
{
    public void OnLoginButtonClick()
    {
        CloseWindow();
        FacebookActions.LoginToFbWithInternetChecking(FacebookActions.FbLoginRewardedType.Coins);
    }
}
