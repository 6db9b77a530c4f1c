/*
 * Runs the game in a GameRun and checks what its reporting and social code sends and records. Each
 * test opens a run in a using block and usually reaches the garden through ToGarden. It then calls
 * the game's singletons directly and waits with RunUntil until Sent finds the expected request
 * among those the local server has recorded. ServerFolder gives a test its own server data.
 * Recorded platform events such as AppsFlyer.TrackedEvents and FB.LoggedEvents are cleared before
 * the calls they should capture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Area730.Notifications;
using Assets.Scripts.Core;
using Facebook.Unity;
using Firebase.Messaging;
using Match3Engine;
using Start;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>Analytics, the error log, Facebook lives, the social platform, notifications and the push token.</summary>
public class AnalyticsSocialTests
{
    /// <summary>Plays from the start screen into the garden with this tap.</summary>
    internal static void ToGarden(GameRun run, string tap = "SceneLoader StartGame")
    {
        Player.RunFrames(3);
        run.StartGame(tap);
    }

    internal static bool Sent(string start, string text = "")
    {
        // A request starts with its method and path and also carries its body, as the checks below
        // show, so text can match a query value or a JSON fragment; the default text checks only
        // the start.
        return Host.Server.Requests.ToArray().Any(r => r.StartsWith(start) && r.Contains(text));
    }

    /// <summary>A server data folder with the start's bundle list and these files.</summary>
    internal static string ServerFolder(params string[] nameThenJson)
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // Each call makes a new folder named by a GUID and copies in the stock bundles.json; the
        // remaining arguments must come in pairs, a file name then its content, since each step of
        // the loop reads two.
        File.Copy(Path.Combine(Host.DefaultServerDataPath(), "bundles.json"), Path.Combine(folder, "bundles.json"));
        for (int i = 0; i < nameThenJson.Length; i += 2)
        {
            File.WriteAllText(Path.Combine(folder, nameThenJson[i]), nameThenJson[i + 1]);
        }
        return folder;
    }

    [Fact]
    public void GameEntryMakesTheAnalyticsAccountAndTrackCallsCarryItsToken()
    {
        using (var run = new GameRun())
        {
            ToGarden(run);
            // The wait ends when UserActive carries an access token; the extra TrackGameEnter that
            // follows must not lead to a second CreateAccount, as the Single check below expects.
            Assert.True(run.RunUntil(() => Sent("POST /analytics/UserActive?game_id=2", "access_token")));
            AnalyticsController.Instance.TrackGameEnter();
            AppsFlyer.TrackedEvents.Clear();
            FB.LoggedEvents.Clear();

            // The arguments go into the LevelEnd body as level, movesLeft, duration and tries, so
            // this call is expected as level 5, 7 moves left, 40 and 2 tries, with win true.
            AnalyticsController.Instance.TrackLevelCompleted(5, 7, 40, 2);
            AnalyticsController.Instance.TrackLevelCompleted(6, 1, 30, 1);
            // A full refill, one heart taken and coins equal to one heart's price make the popup's
            // buy affordable, so the tap should send ItemPurchased with LivesRefill.
            GameController.Instance.RefillHearts();
            GameController.Instance.TrySubstractHeart("test");
            GameController.Instance.AddRewardCoins(ResourceManager.GetGameSettings().oneHeartPrice);
            UIMainController.Instance.GetWindow<UIMoreLivesPopUp>("GetMoreLives").OnBuyButtonClick();

            Assert.True(run.RunUntil(() => Sent("POST /analytics/LevelEnd", "\"level\":6") && Sent("POST /analytics/ItemPurchased", "\"item\":\"LivesRefill\"")));
            Assert.True(Sent("POST /analytics/LevelEnd?game_id=2", "{\"level\":5,\"win\":true,\"movesLeft\":7,\"duration\":40,\"tries\":2"));
            Assert.Single(Host.Server.Requests.ToArray(), r => r.StartsWith("POST /analytics/CreateAccount"));
            Assert.Equal(new[] { "5", "6" }, FB.LoggedEvents.Where(e => e.Name == "fb_mobile_level_achieved").Select(e => e.Parameters["fb_level"].ToString()));
            // AppsFlyer hears of levels 1, 5 and 20 only.
            Assert.Equal("5", AppsFlyer.TrackedEvents.Single(e => e.Key == AnalyticsConstants.AF_LEVEL_ACHIEVED).Value[AnalyticsConstants.AF_LEVEL]);
        }
    }

    [Fact]
    public void AnalyticsWebKeepsEventsUntilLoginThenSendsThem()
    {
        using (var run = new GameRun())
        {
            AnalyticsWeb web = AnalyticsWeb.Init(AnalyticsWeb.SNType.MOBILE_ANDROID, AnalyticsWeb.SNClientType.ANDROID, 1, 2);
            // There is no token before Login, so the event is held, and the EventsInCache
            // preference counts 1.
            web.TrackEvent("TutorialStep", new Dictionary<string, object> { { "step", 2 }, { "name", "swap" } });
            Assert.Equal(1, PlayerPrefs.GetInt("EventsInCache"));

            bool? loggedIn = null;
            web.Login("device-1", success => loggedIn = success);

            // The held event goes out after login with its values as strings, step 2 arriving as
            // "2", and the access token after them; the cache count then drops to 0.
            Assert.True(run.RunUntil(() => Sent("POST /method/TutorialStep?game_id=2", "{\"step\":\"2\",\"name\":\"swap\",\"access_token\"")));
            Assert.True(loggedIn);
            Assert.Equal(0, PlayerPrefs.GetInt("EventsInCache"));
        }
    }

    [Fact]
    public void AnalyticsWebLoginTellsItsCallerOfAFailedAccountRequest()
    {
        using (var run = new GameRun())
        {
            // Requests for analytics.example go to loopback port 9 instead of the test server, so
            // the account request fails and Login must still answer, with false.
            UnityEngine.Networking.WebRequests.HostMap["analytics.example"] = "127.0.0.1:9";
            bool? loggedIn = null;
            AnalyticsWeb.Init(AnalyticsWeb.SNType.MOBILE_ANDROID, AnalyticsWeb.SNClientType.ANDROID, 1, 2).Login("device-1", success => loggedIn = success);
            Assert.True(run.RunUntil(() => loggedIn != null));
            Assert.False(loggedIn);
        }
    }

    [Fact]
    public void AppsFlyerGetsPurchaseRevenueWithADecimalPointWhateverTheLocale()
    {
        using (var run = new GameRun())
        {
            ToGarden(run);
            // Payload is itself serialized JSON whose json field is a serialized order, so the
            // receipt nests JSON two levels deep.
            string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", "{\"orderId\":\"GPA.1\"}" }, { "signature", "sig" } });
            // Set returns its object, so a ProductDefinition with id coins_pack_1 is built and
            // placed in the new Product in one expression.
            var product = (Product)Set(new Product(), "definition", Set(new ProductDefinition(), "id", "coins_pack_1"));
            Set(product, "metadata", Set(new ProductMetadata(), "localizedPrice", 0.99m));
            Set(product, "receipt", JsonSerializer.Serialize(new Dictionary<string, string> { { "TransactionID", "t-1" }, { "Payload", payload } }));
            AppsFlyer.TrackedEvents.Clear();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The German culture writes 0.99 as 0,99, so revenue formatted with the current
            // culture rather than the invariant one would fail the check below.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AnalyticsController.Instance.TrackIAP(product, 0.99f);
                UnityEngine.Object.FindObjectOfType<AppsFlyerAnalytics>().TrackPurchase("coins_pack_1", 0.99f, "USD");
            }
            finally
            {
                // The culture is restored in finally, so later tests on this thread keep their
                // culture even if a call throws.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(new[] { "0.99", "0.99" }, AppsFlyer.TrackedEvents.Where(e => e.Key == AnalyticsConstants.AF_PURCHASE).Select(e => e.Value[AnalyticsConstants.AF_REVENUE]));
        }
    }

    /// <summary>Sets a property that only the store would set.</summary>
    private static object Set(object item, string property, object value)
    {
        // GetProperty finds public properties by name; an unknown name gives null, and the call
        // then throws NullReferenceException.
        item.GetType().GetProperty(property).SetValue(item, value);
        return item;
    }

    [Fact]
    public void AnErrorIsSavedToTheLogFileAndSentAsAGameError()
    {
        using (var run = new GameRun())
        {
            Assert.True(run.RunUntil(() => LogsReporter.Instance.HaveInternetConnection));

            Debug.LogWarning("A warning is not reported");
            Debug.LogError("Bonus table missing");

            // A fresh LogsReport reads the saved JSON back, so this checks what was written rather
            // than the reporter's memory; the warning logged first is absent.
            Assert.Equal(new[] { "Bonus table missing" }, new LogsReport().LoadDataFromJson().Reports.Select(r => r.Condition));
            // The error field joins the log type and the message with a colon.
            Assert.True(run.RunUntil(() => Sent("POST /analytics/GameError", "\"error\":\"Error:Bonus table missing\"")));
            Player.Focus(true);
            Assert.Equal("Error", LogsReporter.Instance.LogsInfo.Reports.Single().Type);
        }
    }

    [Fact]
    public void FacebookFriendsAskAndSendLivesAndAcceptGifts()
    {
        // The list holds two gifts from friend_anna, one request from friend_ben and a gift from
        // stranger_1; the two gifts from one sender are expected as one entry with count 2.
        string gifts = "[{\"from\":\"friend_anna\",\"to\":\"local-user\",\"requests\":false},{\"from\":\"friend_anna\",\"to\":\"local-user\",\"requests\":false},"
            + "{\"from\":\"friend_ben\",\"to\":\"local-user\",\"requests\":true},{\"from\":\"stranger_1\",\"to\":\"local-user\",\"requests\":false}]";
        using (var run = new GameRun(serverData: ServerFolder("gifts.json", gifts)))
        {
            ToGarden(run, "SceneLoader StartFacebook");
            Assert.True(FacebookActions.IsFacebookLoggedIn() && FacebookActions.IsFriendsReceived);
            MessagesManager messages = MessagesManager.Instance;
            List<RequestInfo> received = null;
            // Both callbacks are replaced before the receiver starts, so the test captures the
            // delivered list and the last count reported.
            messages.OnRequestsReady = (error, list) => received = list;
            int left = -1;
            messages.UpdateMessagesCount = count => left = count;

            messages.StartMessagesReceiver();

            Assert.True(run.RunUntil(() => received != null));
            Assert.Equal(new[] { "Gift friend_anna 2", "Request friend_ben 1" }, received.Select(r => r.Type + " " + r.Sender.Id + " " + r.Count).OrderBy(x => x));
            // The gift of someone who is not a friend is taken off the server unshown.
            Assert.True(run.RunUntil(() => Sent("POST /api/gifts.accept", "\"from\":[\"stranger_1\"]")));

            messages.AcceptGift(new List<string> { "friend_anna" });
            messages.SendLives(new List<string> { "friend_ben" }, true);
            messages.AskLives(new List<string> { "friend_anna" });

            Assert.Equal(1, left);
            // Asking friend_anna sends gifts.send with requests true, and sending to friend_ben
            // sends one without that field; the action analytics record send false for the one
            // friend asked.
            Assert.True(run.RunUntil(() => Sent("POST /api/gifts.send", "{\"to\":[\"friend_anna\"],\"requests\":true}")
                && Sent("POST /api/gifts.send", "{\"to\":[\"friend_ben\"]}") && Sent("POST /analytics/UserLivesReaction")
                && Sent("POST /analytics/UserLivesAction", "\"send\":false,\"friends\":1")));
            // received is reset so that RunUntil waits for a new delivery; the second fetch lists
            // friend_ben's request but no longer friend_anna's accepted gifts.
            received = null;
            messages.StartMessagesReceiver();
            Assert.True(run.RunUntil(() => received != null));
            Assert.Equal("Request friend_ben 1", received.Select(r => r.Type + " " + r.Sender.Id + " " + r.Count).Single());
        }
    }

    [Fact]
    public void AchievementsFromWonLevelsAndBoostersAreReportedOnceAndSaved()
    {
        using (var run = new GameRun())
        {
            ToGarden(run);
            LocalSocialPlatform.ReportedProgress.Clear();
            LocalSocialPlatform.ReportedScores.Clear();
            ProgressData progress = StorageController.Instance.Progress;
            progress.CompletedAchievements.Clear();
            progress.BoostsUsedCounter.Clear();
            // Both counters start at zero, so the wins at 18, 19 and 20 form a fresh row of three
            // without a failed level, each posting its level as a leaderboard score.
            progress.LevelsInRowWithOutFail = progress.LastLevelCompleted = 0;

            foreach (int level in new[] { 18, 19, 20 })
            {
                new LevelAnalyticsCollector(level).OnLevelCompleted(3);
            }
            // Two bomb uses produce a single use_power report, as the list below expects each
            // achievement once.
            new LevelAnalyticsCollector(21).OnUseBooster(BoosterType.Bomb);
            new LevelAnalyticsCollector(21).OnUseBooster(BoosterType.Bomb);
            Achievements.Instance.BoosterUnlocked(BoosterType.Lightning);
            Achievements.Instance.BoosterUnlocked(BoosterType.DynamiteAndLightning);
            GameController.Instance.RemoveOneHeart("test");

            Assert.Equal(0, progress.LevelsInRowWithOutFail);
            Assert.Equal(new[] { "achievement_complete_tutorial", "achievement_3_levels_without_fail", "achievement_use_power",
                "achievement_unlock_fruit_mix", "achievement_unlock_pumpkin" }, LocalSocialPlatform.ReportedProgress.Select(p => p.Key));
            Assert.Equal(new long[] { 18, 19, 20 }, LocalSocialPlatform.ReportedScores.Where(s => s.Key == ConstantsSocial.LEADERBOARD_LEVELS_ID_ANDROID).Select(s => s.Value));

            StorageController.Instance.SaveAll();
            // Clearing after the save and reloading with GetUserProgress shows that all five come
            // back from the saved data; the count is read through StorageController again rather
            // than through the old progress object.
            progress.CompletedAchievements.Clear();
            GameController.Instance.GetUserProgress();
            Assert.Equal(5, StorageController.Instance.Progress.CompletedAchievements.Count(a => a.Value));
        }
    }

    [Fact]
    public void GameCenterAndGooglePlayButtonSignInAndReport()
    {
        using (var run = new GameRun())
        {
            ToGarden(run);
            Taps.Apply("UIRoot/GameUI OnGpButtonClick");
            Assert.True(GplayServices.Connected);
            var gameCenter = new IOSGameCenterSocialServicesPlatform();
            gameCenter.Authenticate();
            bool answered = false;
            LocalSocialPlatform.ReportedProgress.Clear();

            // Of the three ids passed, the reported key is the third, unlock_hammer; the callback
            // has run before ReportProgress returns, since answered is checked without running any
            // frames.
            gameCenter.ReportProgress(new SocialServices.AchievementData("UnlockHammer", "achievement_unlock_hammer", "unlock_hammer"), ok => answered = ok);

            Assert.True(answered);
            Assert.Equal("unlock_hammer", LocalSocialPlatform.ReportedProgress.Single().Key);
        }
    }

    [Fact]
    public void RemindersAreScheduledOnPauseAndCancelledOnResume()
    {
        using (var run = new GameRun())
        {
            ToGarden(run);
            GameController.Instance.RefillHearts();
            GameController.Instance.TrySubstractHeart("test");
            Player.RunFrames(2);

            // Read before the pause, so that a second passing before the read cannot put it below the delay.
            int full = StorageController.Instance.Progress.NextHeartRecoveryTime - DateTimeUtils.GetCurrentTime();
            Player.Pause(true);

            List<Notification> scheduled = AndroidNotifications.Scheduled.ToList();
            // The delay is in milliseconds and may be up to two seconds less than full, for the
            // time spent between the read and the scheduling; with full at 1800 it must lie in
            // 1,798,000..1,800,000.
            Assert.InRange(scheduled.Single(n => n.Title == "Hearts are full").DelayMs, (full - 2) * 1000L, full * 1000L);
            // Each delay is rounded to whole days of 86,400,000 ms and expected as 14, 7 and 3
            // days, in that order.
            Assert.Equal(new[] { 14, 7, 3 }, scheduled.Where(n => n.Title == "We miss you").Select(n => (int)Math.Round(n.DelayMs / 86400000.0)));
            Player.Pause(false);
            Assert.Empty(AndroidNotifications.Scheduled);

            // The scheduled time is in absolute Unix seconds; the request is expected to carry the
            // delay from now, 600.
            new FacebookNotificationsSystem().ScheduleLocalNotification(new LocalNotification { notificationTitle = "Hearts are full", scheduledTime = DateTimeUtils.GetCurrentTime() + 600 });
            Assert.True(run.RunUntil(() => Sent("POST /api/notifications.schedule", "{\"title\":\"Hearts are full\",\"delay\":600}")));
        }
    }

    [Fact]
    public void APushTokenThatCameBeforeTheAccountIsSentOnceTheAccountExists()
    {
        using (var run = new GameRun())
        {
            Player.RunFrames(3);
            Assert.False(Sent("POST /analytics/SetUserPnToken"));

            ToGarden(run);

            Assert.True(run.RunUntil(() => Sent("POST /analytics/SetUserPnToken?game_id=2", "access_token")));
            FirebaseMessaging.DeliverToken("token-2");
            Assert.True(run.RunUntil(() => Sent("POST /analytics/SetUserPnToken", "{\"pnToken\":\"token-2\",\"pnType\":1,\"access_token\"")));
        }
    }
}
