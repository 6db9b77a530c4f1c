/*
 * The game's calls into the Facebook SDK: initialisation, login (after an internet check, behind
 * the "BackForFb" backdrop) with an optional one-time coin reward, the login and logout events,
 * the friends list, life requests and gifts (app requests whose result goes to the shared
 * FbRequestCallBack slot), friend invites, and the level-completed invite and login reminders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;

public static class FacebookActions
{
    public delegate void FbLoginCallBack(bool success);

    /// <summary>
    /// What a login earns: Coins gives GameSettings.facebook_login_reward_coins once per player.
    /// </summary>
    public enum FbLoginRewardedType
    {
        None,
        Coins
    }

    public class FriendInfo
    {
        public string Id;
        public string Name;
    }

    private static readonly string[] ReadPermissions = { "public_profile", "user_friends" };
    private const string LIFE_OBJECT_ID = "life";

    private static List<FriendInfo> _friends = new List<FriendInfo>();

    /// <summary>
    /// Raised with the result of every login attempt, failed internet checks included.
    /// </summary>
    public static event FbLoginCallBack OnFbLogin;

    public static event Action OnFbLogout;

    /// <summary>
    /// One shared slot for the result of the next life request or gift dialog; it is emptied when
    /// that result arrives.
    /// </summary>
    public static Action<bool> FbRequestCallBack;

    /// <summary>
    /// True once the friends list has arrived (an empty list included).
    /// </summary>
    public static bool IsFriendsReceived { get; private set; }

    public static void InitFbSdk()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            return;
        }
        FB.Init(FB.ActivateApp);
    }

    public static bool IsFacebookLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// Checks the connection to Facebook first; without one the login fails at once. Otherwise the
    /// "BackForFb" backdrop opens and starts the login when shown (it closes on the result).
    /// </summary>
    public static void LoginToFbWithInternetChecking(FbLoginRewardedType rewardedType)
    {
        NetworkUtilities.CheckFBInternetConnection(connected =>
        {
            if (!connected)
            {
                Debug.LogWarning("No connection to Facebook");
                RaiseLogin(false);
                return;
            }

            UIFacebookBackGround backWindow = UIMainController.HasInstance
                ? UIMainController.Instance.GetWindow<UIFacebookBackGround>("BackForFb")
                : null;
            if (backWindow != null)
            {
                backWindow.OpenCallBack = () => LoginToFb(rewardedType);
                backWindow.OpenWindow();
            }
            else
            {
                LoginToFb(rewardedType);
            }
        });
    }

    public static void FacebookGetFriendsList()
    {
        FB.API("me/friends?fields=id,name,picture", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogWarningFormat("Facebook friends not received: {0}", result.Error);
                return;
            }
            var friends = new List<FriendInfo>();
            JSONNode data = JSONNode.Parse(result.RawResult)["data"];
            for (int i = 0; i < data.Count; i++)
            {
                friends.Add(new FriendInfo
                {
                    Id = data[i]["id"].Value,
                    Name = data[i]["name"].Value
                });
            }
            _friends = friends;
            IsFriendsReceived = true;
            Debug.LogFormat("Facebook friends received: {0}", friends.Count);
        });
    }

    /// <summary>
    /// The friend with this id, or null when the id is not among the friends.
    /// </summary>
    public static FriendInfo GetUserDataById(string id)
    {
        return _friends.FirstOrDefault(f => f.Id == id);
    }

    public static void FacebookAskLives(List<string> to)
    {
        FB.AppRequest("Please send me a life!", OGActionType.ASKFOR, LIFE_OBJECT_ID, to, "ask_life", "Ask for lives", OnRequestResult);
    }

    public static void FacebookSendLives(List<string> to)
    {
        FB.AppRequest("Here is a life for you!", OGActionType.SEND, LIFE_OBJECT_ID, to, "send_life", "Send lives", OnRequestResult);
    }

    /// <summary>
    /// Opens the invite dialog for friends who do not play yet; a sent invite is tracked.
    /// </summary>
    public static void InviteFriends()
    {
        FB.AppRequest("Come and play with me!", null, new List<object> { "app_non_users" }, null, null, "invite", "Invite friends", result =>
        {
            if (IsRequestSent(result) && AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackFriendsInvite();
            }
        });
    }

    /// <summary>
    /// After a won level: a logged-in player is asked to invite friends, from
    /// inviteFriendsMinLevel on, every levels_between_invite_friends levels, at most
    /// max_display_attempts_invite_friends times (0: no limit).
    /// </summary>
    public static void CheckForInviteFriendsByLevelCompleted()
    {
        if (!IsFacebookLoggedIn())
        {
            return;
        }
        GameSettings settings = ResourceManager.GetGameSettings();
        ProgressData progress = MonoSingleton<StorageController>.Instance.Progress;
        int attempts = progress.InviteFriendsAttemtsCount;
        int lastLevel = progress.LastLevelWithInviteFriends;
        GameReminders.CheckForReminder(settings.inviteFriendsMinLevel, settings.max_display_attempts_invite_friends, settings.levels_between_invite_friends, ref attempts, ref lastLevel, () =>
        {
            progress.InviteFriendsAttemtsCount = attempts;
            progress.LastLevelWithInviteFriends = lastLevel;
            MonoSingleton<StorageController>.Instance.SaveAll(false);
            InviteFriends();
        });
    }

    /// <summary>
    /// After a won level: a player not logged in is reminded to log in (the "FacebookReminder"
    /// window), under the facebook_reminder_* settings.
    /// </summary>
    public static void TryOpenFacebookReminder()
    {
        if (IsFacebookLoggedIn())
        {
            return;
        }
        GameSettings settings = ResourceManager.GetGameSettings();
        ProgressData progress = MonoSingleton<StorageController>.Instance.Progress;
        int attempts = progress.FacebookReminderAttemtsCount;
        int lastLevel = progress.LastLevelWithFacebookReminder;
        GameReminders.CheckForReminder(settings.facebook_reminder_min_level, settings.max_display_attempts_facebook_reminder, settings.levels_between_facebook_reminder, ref attempts, ref lastLevel, () =>
        {
            progress.FacebookReminderAttemtsCount = attempts;
            progress.LastLevelWithFacebookReminder = lastLevel;
            MonoSingleton<StorageController>.Instance.SaveAll(false);

            UIBaseWindow reminder = UIMainController.Instance.GetWindow("FacebookReminder");
            if (reminder != null)
            {
                reminder.OpenWindow();
            }
            else
            {
                Debug.LogWarning("No FacebookReminder window");
            }
        });
    }

    private static void LoginToFb(FbLoginRewardedType rewardedType)
    {
        FB.LogInWithReadPermissions(ReadPermissions, result =>
        {
            bool success = result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
            if (success)
            {
                FacebookGetFriendsList();
                if (rewardedType == FbLoginRewardedType.Coins && MonoSingleton<GameController>.HasInstance)
                {
                    MonoSingleton<GameController>.Instance.AddFbRewardCoins(ResourceManager.GetGameSettings().facebook_login_reward_coins);
                }
            }
            RaiseLogin(success);
        });
    }

    private static void RaiseLogin(bool success)
    {
        Debug.LogFormat("Facebook login: {0}", success);
        if (OnFbLogin != null)
        {
            OnFbLogin(success);
        }
    }

    private static bool IsRequestSent(IAppRequestResult result)
    {
        return result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
    }

    private static void OnRequestResult(IAppRequestResult result)
    {
        Action<bool> callback = FbRequestCallBack;
        FbRequestCallBack = null;
        if (callback != null)
        {
            callback(IsRequestSent(result));
        }
    }
}
