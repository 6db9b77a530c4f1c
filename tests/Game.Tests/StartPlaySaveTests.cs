/*
 * Covers the start scene, Play, scene changes, loading screens, the cheat tool and the save
 * system, each test in its own GameRun opened on the GameStart scene. Saves are written as
 * single-quoted JSON text that Json turns into real JSON. They are then encrypted with
 * StringCipher under SaveKey into the run's data.json, and ReadSave reverses both steps so tests
 * can read what the game wrote. Server state is seeded by posting to the local test server or by a
 * temp folder of bundle data. ServerOffline points the game's server host at a closed local port.
 * Play taps Play and waits until the garden scene and its ad controller exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using EncryptStringSample;
using SimpleJSON;
using Start;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Jobs J01-J11: the start, Play, scenes, loading screens, the cheat tool, saving and restoring.</summary>
public class StartPlaySaveTests
{
    /// <summary>
    /// WriteSave and ReadSave both use this key, so files written here and files read back go
    /// through the same cipher.
    /// </summary>
    private const string SaveKey = "LOCAL_SAVES_KEY_PLACEHOLDER";
    /// <summary>
    /// Read once for the whole class. Any save built with time 0 carries this same SaveTime.
    /// </summary>
    private static readonly int Now = DateTimeUtils.GetCurrentTime();
    private static GameController G => GameController.Instance;
    private static StorageController S => StorageController.Instance;
    private static UIMainController UI => UIMainController.Instance;

    private static GameRun Run(string save = null, string serverData = null)
    {
        // The save is written before any frame runs, so the game finds it when it starts.
        var run = new GameRun("GameStart", serverData);
        if (save != null)
        {
            WriteSave(run.SaveFolder, save);
        }
        return run;
    }

    private static bool Scene(string name) => SceneManager.GetActiveScene().name == name;

    /// <summary>
    /// The garden also counts as reached only once its ad controller exists, which happens after
    /// the scene itself loads.
    /// </summary>
    private static bool InGarden() => Scene("GardenScene") && GameController.HasInstance && G.Ads != null;

    private static void Play()
    {
        Taps.Apply("SceneLoader StartGame");
        Assert.True(Player.RunUntil(InGarden, 3000));
        Player.RunFrames(5);
    }

    /// <summary>
    /// Every single quote becomes a double quote, so values in test JSON cannot contain
    /// apostrophes.
    /// </summary>
    private static string Json(string text) => text.Replace('\'', '"');

    /// <summary>
    /// For example, Save(coins: 120, level: 4) gives Progress with Coins 120, Match3Level 4 and
    /// SaveTime Now. more is appended after Progress inside the outer object, so it must begin with
    /// a comma.
    /// </summary>
    private static string Save(int coins = 0, int level = 1, int time = 0, string more = "") =>
        "{'Version':2,'Progress':{'Hearts':5,'Coins':" + coins + ",'Stars':3,'Match3Level':" + level + ",'SaveTime':" + (time == 0 ? Now : time) + "}" + more + "}";

    private static void WriteSave(string folder, string json) =>
        File.WriteAllText(Path.Combine(folder, "data.json"), StringCipher.Encrypt(Json(json), SaveKey));

    private static JSONNode ReadSave(GameRun run) =>
        JSONNode.Parse(StringCipher.Decrypt(File.ReadAllText(Path.Combine(run.SaveFolder, "data.json")), SaveKey));

    private static int SavedCoins(GameRun run) => ReadSave(run)["Progress"]["Coins"].AsInt;

    private static void PostServerSave(string json)
    {
        string body = Json("{'user':'" + AppUtils.GetActualUserId(false) + "','data':" + json + "}");
        using (var client = new HttpClient())
        {
            // Wait blocks until the server has answered, so the save exists before the test goes
            // on.
            client.PostAsync("http://127.0.0.1:" + Host.Server.Port + "/api/saves.post", new StringContent(body)).Wait();
        }
    }

    private static int ServerCoins()
    {
        var save = Host.Server.SaveOf(AppUtils.GetActualUserId(false));
        // -1 stands for "the server holds no save for this user".
        return save == null ? -1 : int.Parse(save["Progress"]["Coins"].ToString());
    }

    /// <summary>
    /// Unlike the ServicesTests helper, this counts every logged request whose text contains the
    /// method path.
    /// </summary>
    private static int Requests(string method) => Host.Server.Requests.Count(r => r.Contains("/api/" + method));

    private static void ServerOffline()
    {
        // Redirects the game server's authority to local port 9, so every request to it fails as
        // if the server were offline.
        WebRequests.HostMap[new Uri(ResourceManager.GetGeneralSettings().serverBaseUrl).Authority] = "127.0.0.1:9";
    }

    private static string ServerData(string list, string file = "settings/x.txt", string text = "")
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // Creates the bundles directory, including any subfolder named in file, before writing.
        // The default file is an empty settings/x.txt.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, "bundles", file)));
        File.WriteAllText(Path.Combine(folder, "bundles.json"), Json(list));
        File.WriteAllText(Path.Combine(folder, "bundles", file), text);
        return folder;
    }

    /// <summary>
    /// First throws if no friend has the id.
    /// </summary>
    private static bool FriendUnlocked(string id) => G.Journal.GetAllJournalFriends().First(f => f.Id == id).Unlocked;

    [Fact]
    public void J01_StartSignsInAndRunsTheStartSceneObjects()
    {
        using (Run())
        {
            Player.RunFrames(2);
            Assert.True(UI.GetWindow("StartScreen").IsWindowVisible());
            Assert.True(SceneLoader.Instance.StartButton.activeSelf && SceneLoader.Instance.FacebookButton.activeSelf);
            Assert.False(SceneLoader.Instance.Loading.activeSelf);
            Assert.True(SocialServices.SocialServicesPlatform.IsAuthenticated());
            Assert.True(LogsReporter.Instance != null && AnalyticsController.HasInstance);
            // Both the AppsFlyer and notification objects must exist in the start scene.
            Assert.True(UnityEngine.Object.FindObjectOfType<AppsFlyerAnalytics>() && UnityEngine.Object.FindObjectOfType<RemoteNotifications>());
        }
    }

    [Fact]
    public void J02_PlayLoadsTheListedBundlesAndBuildsTheGardenFromTheSave()
    {
        // The settings bundle brings its own journal; the other settings come from Resources.
        using (GameRun run = Run(Save(coins: 120, level: 4), ServerData("{'settings':2,'location_all':1}", "settings/journal.xml", "<journal><friend id='owl'/></journal>")))
        {
            Taps.Apply("SceneLoader StartGame");
            // The start button hides as soon as Play is tapped, before the garden loads.
            Assert.False(SceneLoader.Instance.StartButton.activeSelf);
            Assert.True(run.RunUntil(InGarden));
            Assert.True(AssetBundlesLoader.Instance.IsAssetBundleLoaded("settings") && AssetBundlesLoader.Instance.IsAssetBundleLoaded("location_all"));
            // The bundle list is stored in the save folder, which is what lets a later offline
            // start go ahead.
            Assert.True(File.Exists(Path.Combine(run.SaveFolder, "bundles_gv30.json")));
            Assert.Equal(1, Requests("enter"));
            Assert.Equal(120, G.GetCoins());
            Assert.Equal(4, G.GetMatch3Level());
            Assert.Equal(2, QuestSystem.Instance.Chapters.Count);
            // The bundle's journal has replaced the built-in one, leaving owl as its only friend.
            Assert.Equal("owl", G.Journal.GetAllJournalFriends().Single().Id);
        }
    }

    [Fact]
    public void PlayOfflineNeedsTheStoredBundleListAndKeepsTheLocalSave()
    {
        using (GameRun run = Run())
        {
            ServerOffline();
            Taps.Apply("SceneLoader StartGame");
            // With no stored bundle list and the server offline, the garden is not reached within
            // the limit and the scene stays on GameStart.
            Assert.False(run.RunUntil(InGarden, 300));
            Assert.True(Scene("GameStart"));

            // An online start stores the bundle list, and the 40 coins go into the local save.
            run.Restart();
            Play();
            G.AddRewardCoins(40);

            run.Restart();
            ServerOffline();
            // Offline again, the stored list is enough to start, and the local save keeps its 40
            // coins.
            Play();
            Assert.Equal(40, G.GetCoins());
        }
    }

    [Fact]
    public void J03_FacebookPlayStartsTheGameOnceWithTheShippedFriendsAfterAFailedLogin()
    {
        using (GameRun run = Run())
        {
            // Facebook requests go to a closed port, so the first login fails.
            WebRequests.HostMap["m.facebook.com"] = "127.0.0.1:9";
            Taps.Apply("UIRoot/StartScreen/FacebookButton FacebookLogin");
            Player.RunFrames(100);
            // After the failed login the start button is back and no user is logged in.
            Assert.True(SceneLoader.Instance.StartButton.activeSelf);
            Assert.False(FacebookActions.IsFacebookLoggedIn());

            WebRequests.HostMap["m.facebook.com"] = "127.0.0.1:" + Host.Server.Port;
            Taps.Apply("UIRoot/StartScreen/FacebookButton FacebookLogin");
            Assert.True(run.RunUntil(() => UI.GetWindow("BackForFb").IsWindowVisible()));
            Assert.True(run.RunUntil(InGarden));
            Player.RunFrames(50);
            Assert.Equal("Ben", FacebookActions.GetUserDataById("friend_ben").Name);
            // The successful login enters the game once, not once per login attempt.
            Assert.Equal(1, Requests("enter"));
            Assert.True(S.Progress.EverLoginToFacebook);
        }
    }

    [Fact]
    public void J04_Match3StartsWithHeartsAndAsksForLivesWithout()
    {
        using (GameRun run = Run())
        {
            Play();
            bool actionRun = false;
            // The action is queued for the next garden load and is checked after the return from
            // match-3.
            G.AddActionOnGardenLoad(() => actionRun = true);
            // Baseline count, so the check below sees that returning to the garden requests the
            // events list again.
            int challengeLoads = Requests("events.list");
            SceneLoader.Instance.TryStartMatch3();
            // The fade blocks input while the scene changes and releases it once match-3 is shown.
            Assert.True(FadeManager.Instance.fadeGroup.blocksRaycasts);
            Assert.True(run.RunUntil(() => Scene("Match3Scene")));
            Assert.False(FadeManager.Instance.fadeGroup.blocksRaycasts);

            G.QuitMatch3Level();
            Assert.True(run.RunUntil(() => InGarden() && actionRun && Requests("events.list") > challengeLoads));
            Assert.False(S.WaitForReapply);

            // Five removals empty the hearts.
            for (int i = 0; i < 5; i++)
            {
                G.TrySubstractHeart();
            }
            SceneLoader.Instance.TryStartMatch3();
            var popup = UI.GetWindow<UIMoreLivesPopUp>("GetMoreLives");
            Assert.True(popup.IsWindowVisible());
            Assert.Equal("300", popup.priceTextElement.text);
            popup.OnBuyButtonClick();
            // The 300-coin price cannot be paid, so the bank opens instead.
            Assert.True(UI.GetWindow("BankPopup").IsWindowVisible());
            G.AddRewardCoins(300);
            popup.OnBuyButtonClick();
            Assert.Equal(5, G.GetHearts());
            // With 300 coins the purchase goes through: hearts refill to 5, coins drop to 0, and
            // the level starts.
            Assert.Equal(0, G.GetCoins());
            Assert.True(run.RunUntil(() => Scene("Match3Scene")));
        }
    }

    [Fact]
    public void J05_LoadingScreensShowTheirModeProgressHintAndSkin()
    {
        var skins = ResourceManager.GetGameSettings().TematicGameSkins;
        // A skin starting today and lasting two days (2 × 86400 seconds) is active now. It goes in
        // at index 0 of the shared settings list and is removed once the screen has picked it, so
        // other tests do not see it.
        skins.Insert(0, new GameSettings.TematicGameSkin { skinName = "halloween", StartSkinDay = DateTime.Now.Day, StartSkinMonth = DateTime.Now.Month, TematicGameSkinDuration = 2 * 86400 });
        using (GameRun run = Run(null, ServerData("{'settings':1,'location_all':1,'location_1':1}")))
        {
            Taps.Apply("SceneLoader StartGame");
            var screen = UI.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
            Assert.True(run.RunUntil(() => screen.IsWindowVisible()));
            skins.RemoveAt(0);
            Assert.True(screen.transform.Find("Skins/halloween").gameObject.activeSelf);
            Assert.False(screen.transform.Find("Skins/default").gameObject.activeSelf);
            Assert.Contains(screen.hintTextElement.text, new[] { "Hint.1", "Hint.2", "Hint.3" }.Select(k => Language.Get(k)));

            var seen = new HashSet<string>();
            Assert.True(run.RunUntil(() =>
            {
                screen = UI.GetWindow<UISceneLoadingScreen>("SceneLoadingScreen");
                // Each loading text seen is recorded, tagged " <1" while the bar is below full.
                // The screen is fetched again on every frame.
                seen.Add(screen.loadingTextElement.text + (screen.progressBar.value < 1f ? " <1" : ""));
                return InGarden() && !screen.IsWindowVisible();
            }));
            Assert.Contains("Loading resources... <1", seen);
            Assert.Contains("Loading the garden...", seen);

            // A newer location bundle loads behind the bundles screen while the garden is shown.
            AssetBundlesLoader.Instance.AddBundleParams(new BundleParams { name = "location_1", version = 2, fullVersion = 300002, fileName = Assets.Scripts.Server.ConstantsNetwork.GetBaseURL() + "v2/location_1.bundle" });
            G.Locations.LoadLocationAssets();
            var bundlesScreen = UI.GetWindow<UIBundlesLoadingScreen>("BundlesLoadingScreen");
            Assert.True(bundlesScreen.IsWindowVisible());
            Assert.EndsWith("%", bundlesScreen.progressTextElement.text);
            Assert.True(run.RunUntil(() => !bundlesScreen.IsWindowVisible()));
        }
    }

    [Fact]
    public void J06_CheatToolSetsTheLevelOfTheLocalSave()
    {
        using (GameRun run = Run())
        {
            // Each entry pairs the typed input with the expected label: first a non-number, then a
            // valid level before any save exists, then the same level after a level 3 save is
            // written.
            foreach (string answer in new[] { "abc:NOT A NUMBER !", "7:LOCAL SAVE HAS NOT BEEN FOUND !", "7:OK !" })
            {
                if (answer.EndsWith("OK !"))
                {
                    WriteSave(run.SaveFolder, Save(level: 3));
                }
                // The text before the colon is what gets typed.
                Taps.Apply("gui type " + answer.Split(':')[0]);
                Taps.Apply("gui press Change");
                Player.RunFrames(2);
                Assert.Contains(answer.Split(':')[1], GUI.Labels);
            }
            // The tool changed only the level in the local save, from 3 to 7, and the game then
            // starts at 7.
            Assert.Equal(7, ReadSave(run)["Progress"]["Match3Level"].AsInt);
            Play();
            Assert.Equal(7, G.GetMatch3Level());
        }
    }

    [Fact]
    public void J07_SaveAllWritesEveryBlockEncryptedAndPostsIt()
    {
        using (GameRun run = Run())
        {
            Play();
            G.AddRewardCoins(250);
            // The word Coins does not appear in the raw file, because the file holds only
            // encrypted text.
            Assert.DoesNotContain("Coins", File.ReadAllText(Path.Combine(run.SaveFolder, "data.json")));
            JSONNode save = ReadSave(run);
            Assert.Equal(2, save["Version"].AsInt);
            Assert.Equal(250, save["Progress"]["Coins"].AsInt);
            foreach (string block in "Mails ScheduledFUEs Fixes Boosters CharactersData InputBlock LocationBlock QuestsBlock JournalBlock MagicBoxBlock DailyChallengesBlock IAPHistoryBlock".Split(' '))
            {
                // The block name is passed as the assertion message, so a failure names the
                // missing block.
                Assert.True(save[block] != null, block);
            }
            Assert.True(run.RunUntil(() => ServerCoins() == 250));

            // While WaitForReapply is set, saving is held back: 255 coins are in play but the file
            // keeps 250.
            S.WaitForReapply = true;
            G.AddRewardCoins(5);
            Assert.Equal(250, SavedCoins(run));
        }
    }

    [Fact]
    public void J08_ReadAllRestoresEveryBlockOfTheSave()
    {
        string more = ",'Boosters':[{'Type':'Hammer','Count':'3'},{'Type':'Bomb','Count':'2'}],'Mails':[{'Name':'MissingFor3Days'}]" +
            ",'ScheduledFUEs':[{'name':'SomeTutorial'}],'CompletedAchievements':[{'name':'CompleteTutorial','isReported':true}]" +
            ",'InputBlock':[{'id':'name','value':'Ann'},{'id':'pet','value':'Rex'}]" +
            ",'LocationBlock':[{'name':'bench','state':'Built','currentskin':'bench_red','Skins':[{'skin':'bench_red'}]}]" +
            ",'QuestsBlock':{'CurrentChapter':'training','CurrentDay':2,'Chapters':[{'id':'training','Quests':[{'name':'repair_fountain','state':'Complete'}" +
            ",{'name':'plant_flowers','state':'Building','endtime':" + (Now + 600) + ",'building':'flowerbed','duration':60}]}]}" +
            ",'JournalBlock':{'stories':[{'id':'story_bench'}],'Friends':[{'id':'gardener'}]}" +
            ",'MagicBoxBlock':{'CharacterSkins':[{'id':'AliceSummer','isaval':true,'unlocked':true}]}" +
            ",'DailyChallengesBlock':{'DailyChallenges':[{'id':'dc1','m3Index':2,'state':1,'endtime':" + (Now + 100) + "}]}" +
            ",'IAPHistoryBlock':{'viewedOffers':[],'items':[],'moneyspent':4.99}";
        using (GameRun run = Run(Save(coins: 80, more: more)))
        {
            Play();
            Assert.Equal(80, G.GetCoins());
            Assert.Equal(3, G.GetBoosterCount(BoosterType.Hammer));
            Assert.Contains("MissingFor3Days", G.GetMailIds());
            Assert.Contains("SomeTutorial", S.Progress.ScheduledFUEs);
            Assert.True(S.Progress.CompletedAchievements[SocialServices.AchievementIds.CompleteTutorial]);
            Assert.Equal("Rex", G.GetUserInput("pet"));
            Building bench = G.Locations.GetBuildingByName("bench");
            Assert.Equal("bench_red", bench.CurrentSkin);
            Assert.True(bench.SkinOptions["bench_red"].Purchased);
            Assert.Equal(Quest.State.Complete, QuestSystem.Instance.AllQuests["repair_fountain"].Status);
            // endtime is Now + 600, so more than 500 seconds should remain.
            Assert.True(QuestSystem.Instance.AllQuests["plant_flowers"].GetRemainingTime() > 500);
            Assert.Equal(2, QuestSystem.Instance.GetCurrentChapter().CurrentDayId);
            Assert.True(FriendUnlocked("gardener"));
            Assert.Contains(G.Journal.GetUnlockedStoryPhotos(), p => p.Id == "story_bench");
            Assert.True(G.MagicBox.GetCharacterSkinByName("AliceSummer").Unlocked);
            Assert.Equal(2, S.DCHistory.GetItemById("dc1").M3Index);
            // Compared to two decimal places.
            Assert.Equal(4.99f, S.IAPHistory.TotalMoneySpent, 2);
        }
    }

    [Fact]
    public void QuestProgressMadeInPlayIsReadBackByTheNextStart()
    {
        // A version 1 save (no Version field): its quest block is an array of chapters with numeric states.
        string v1Quests = ",'QuestsBlock':[{'chapter':'training','current':true,'day':1,'quests':[{'name':'repair_fountain','state':3}]}]";
        // Removing the Version field turns this into a version 1 save.
        using (GameRun run = Run(Save(more: v1Quests).Replace("'Version':2,", "")))
        {
            Play();
            Assert.Equal(Quest.State.Complete, QuestSystem.Instance.AllQuests["repair_fountain"].Status);
            Assert.True(QuestSystem.Instance.AllQuests["plant_flowers"].TryStart());
            // Saving explicitly before the restart puts the started quest in the file that the
            // next start reads.
            S.SaveAll();

            run.Restart();
            Play();
            Quest quest = QuestSystem.Instance.AllQuests["plant_flowers"];
            Assert.Equal(Quest.State.Building, quest.Status);
            // The saved duration is 60, so the remaining time lies between 1 and 60.
            Assert.InRange(quest.GetRemainingTime(), 1, 60);
            Assert.Equal(1, G.GetStars());
        }
    }

    private static bool? Resolve()
    {
        bool? serverTaken = null;
        GlobalStorageController.Instance.SavesResolver.ResolveSavesOnStart(x => serverTaken = x);
        // Stays null if neither answer comes within 300. Otherwise true means the server save was
        // taken and false means the local one was kept.
        Player.RunUntil(() => serverTaken != null, 300);
        return serverTaken;
    }

    private static int CachedCoins() => GlobalStorageController.Instance.LocalStorage.CachedUserProgress["Progress"]["Coins"].AsInt;

    [Fact]
    public void J09_ResolveSavesKeepsTheNewerSaveInLocalStorage()
    {
        // Local save is older, so the server's 20 coins are taken and also written to the local
        // file.
        using (GameRun run = Run(Save(coins: 10, time: Now - 100)))
        {
            PostServerSave(Save(coins: 20));
            Assert.True(Resolve());
            Assert.Equal(20, CachedCoins());
            Assert.Equal(20, SavedCoins(run));
        }
        // Local save is newer, so its 30 coins are kept and uploaded to the server.
        using (GameRun run = Run(Save(coins: 30)))
        {
            PostServerSave(Save(coins: 20, time: Now - 100));
            Assert.False(Resolve());
            Assert.Equal(30, CachedCoins());
            Assert.True(run.RunUntil(() => ServerCoins() == 30));
        }
        using (GameRun run = Run())
        {
            // An unreadable local file loses to the server save even though the server save is
            // older.
            File.WriteAllText(Path.Combine(run.SaveFolder, "data.json"), "not a save");
            PostServerSave(Save(coins: 40, time: Now - 100));
            Assert.True(Resolve() == true && CachedCoins() == 40);
        }
        using (Run(Save(coins: 50)))
        {
            // With the server offline the local save is kept.
            ServerOffline();
            Assert.True(Resolve() == false && CachedCoins() == 50);
        }
    }

    [Fact]
    public void J10_ProgressFixesRunOnceWhenTheirConditionsHold()
    {
        // Casting gives the shared settings list itself. The extra entry is removed in finally so
        // other tests never see it.
        var fixes = (List<string>)ResourceManager.GetGameSettings().GetProgressFixes();
        fixes.Add("missing_fix");
        try
        {
            using (GameRun run = Run(Save(level: 12)))
            {
                Play();
                Assert.True(FriendUnlocked("cat"));
                // The unknown fix is recorded too, after the two real ones, in this order.
                Assert.Equal(new[] { "journal_cat", "alice", "missing_fix" }, S.Progress.ProgressFixes);
                S.SaveAll();
                Assert.Equal(3, ReadSave(run)["Fixes"].Count);
            }
            // A fix already recorded in the save is not applied again.
            using (Run(Save(level: 12, more: ",'Fixes':['journal_cat']")))
            {
                Play();
                Assert.False(FriendUnlocked("cat"));
            }
            // At level 3 the cat fix's condition does not hold: the cat stays locked, but the fix
            // is recorded anyway.
            using (Run(Save(level: 3)))
            {
                Play();
                Assert.False(FriendUnlocked("cat"));
                Assert.Contains("journal_cat", S.Progress.ProgressFixes);
            }
        }
        finally
        {
            fixes.Remove("missing_fix");
        }
    }

    [Fact]
    public void J11_PauseSavesAndSchedulesResumeCancelsAndGivesTheReturnBonus()
    {
        using (GameRun run = Run())
        {
            Play();
            S.Progress.Coins = 75;
            // Pausing saves at once, so the file holds 75 coins.
            Player.Pause(true);
            Assert.Equal(75, SavedCoins(run));

            Player.Pause(false);
            Assert.False(UI.HasWindow("ReturnBonusMail"));
            // Moving SaveTime back eight days makes the next resume show the return bonus mail.
            S.Progress.SaveTime -= 8 * 86400;
            Player.Pause(false);
            Assert.True(UI.GetWindow("ReturnBonusMail").IsWindowVisible());

            S.Progress.Coins = 90;
            // Quitting and stepping one frame saves the latest coin count, 90.
            Application.Quit();
            Player.Step();
            Assert.Equal(90, SavedCoins(run));
        }
    }
}
