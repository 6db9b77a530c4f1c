/*
 * Each test opens a GameRun, and EnterGarden taps Play and waits for the garden, first writing a
 * save into the run's folder when one is given. Tests that check persistence call SaveAndRead,
 * leave the run and pass the text to EnterGarden in a second run, so a value must survive the
 * data.json round trip to pass. Game and Progress fetch the singletons on every use, so after a
 * new run or a scene load they reach the current instances. Window looks up a window by name in
 * the main UI controller.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Core;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Hearts, coins, boosters, rewards, mail, reminders and match-3 results (J12-J20), from the garden.</summary>
public class EconomyTests
{
    private static GameController Game
    {
        get { return GameController.Instance; }
    }

    private static ProgressData Progress
    {
        get { return GameController.Instance.GetProgress(); }
    }

    /// <summary>Presses Play on the start screen and waits for the garden; the save is read from the run's folder.</summary>
    private static void EnterGarden(GameRun run, string save = null)
    {
        if (save != null)
        {
            // The save is written before the Play tap, so entering the garden reads it; data.json
            // is the same file that SaveAndRead returns.
            File.WriteAllText(Path.Combine(run.SaveFolder, "data.json"), save);
        }
        Start.Taps.Apply("SceneLoader StartGame");
        Assert.True(run.RunUntil(GameRun.GardenReady));
    }

    private static string SaveAndRead(GameRun run)
    {
        StorageController.Instance.SaveAll(false);
        // The saved text lets a second run start from exactly this state.
        return File.ReadAllText(Path.Combine(run.SaveFolder, "data.json"));
    }

    private static T Window<T>(string name) where T : UIBaseWindow
    {
        return UIMainController.Instance.GetWindow<T>(name);
    }

    [Fact]
    public void HeartsAreLostRecoveredOnePerIntervalAndRefilledWithTheTimerInBothHUDs()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            GameSettings settings = ResourceManager.GetGameSettings();
            // Two lost levels cost two hearts; the HUD then shows 3, so maxHearts is 5 in these
            // settings.
            Game.LoseMatch3Level("lost");
            Game.LoseMatch3Level("lost");
            Player.RunFrames(2);

            UIGameWindow hud = Window<UIGameWindow>("GameUI");
            Assert.Equal(settings.maxHearts - 2, Game.GetHearts());
            Assert.Equal("3", hud.heartsCountTextElement.text);
            // The timer must read 30:00 or 29:50..29:59, allowing up to ten seconds after the
            // loss.
            Assert.Matches(@"^(30:00|29:5\d)$", hud.heartsTimerTextElement.text);

            // One interval and a bit have passed: one heart back, the next one due one interval later.
            Progress.NextHeartRecoveryTime = DateTimeUtils.GetCurrentTime() - 10;
            Player.RunFrames(2);
            Assert.Equal(settings.maxHearts - 1, Game.GetHearts());
            // The next heart is due about one interval away: with the old due time ten seconds in
            // the past, more than heartRecoveryTime - 20 seconds must remain.
            Assert.True(Game.GetHeartRecoveryTimeLeft() > settings.heartRecoveryTime - 20);

            SceneLoader.Instance.TryStartMatch3();
            Assert.True(run.RunUntil(() => HUDController.HasInstance));
            Player.RunFrames(2);
            Assert.Equal("4", HUDController.Instance.heartsCountTextElement.text);
            // This is a looser check in the match-3 HUD: any time from 20:00 to 39:59 passes.
            Assert.Matches(@"^[23]\d:\d\d$", HUDController.Instance.heartsTimerTextElement.text);

            // Adding 3 to 4 hearts stops at maxHearts, and the timer then reads Full.
            Game.AddHearts(3);
            Assert.Equal(settings.maxHearts, Game.GetHearts());
            Assert.Equal("Full", HUDController.Instance.heartsTimerTextElement.text);
            Game.RemoveOneHeart("test");
            Game.RefillHearts();
            Assert.Equal(settings.maxHearts, Game.GetHearts());
        }
    }

    [Fact]
    public void CoinsAndStarsAreAddedAndSpentWithinTheBalanceAndTheFacebookBonusComesOnce()
    {
        string save;
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Game.AddRewardCoins(100);
            // Spending 150 out of 100 fails and leaves the balance whole; spending 40 then
            // succeeds, leaving 60.
            Assert.False(Game.TrySpendCoins(150));
            Assert.True(Game.TrySpendCoins(40));
            Game.AddFbRewardCoins(100);
            Game.AddFbRewardCoins(100);
            // 60 plus one Facebook bonus of 100 gives 160, because the second call adds nothing.
            Assert.Equal(160, Game.GetCoins());
            // Spending one more star than held fails, while spending one succeeds and leaves 0, so
            // a fresh game holds one star.
            Assert.False(Game.TrySubstractStars(Game.GetStars() + 1));
            Assert.True(Game.TrySubstractStars(1));
            Assert.Equal(0, Game.GetStars());
            save = SaveAndRead(run);
        }
        using (var run = new GameRun())
        {
            EnterGarden(run, save);
            Assert.Equal(0, Game.GetStars());
            // The bonus stays spent after the save round trip, so the balance stays 160.
            Game.AddFbRewardCoins(100);
            Assert.Equal(160, Game.GetCoins());
        }
    }

    [Fact]
    public void BoostersUnlockByLevelAreBoughtSelectedAndUsed()
    {
        string save;
        using (var run = new GameRun())
        {
            EnterGarden(run);
            var tasks = Window<UIMatch3TaskWindow>("TasksForLevel");
            tasks.OpenWindow();
            tasks.OnBoosterButtonClick(BoosterType.Hammer);
            Assert.True(Game.IsBoosterLocked(BoosterType.Hammer));
            // Clicking a locked booster neither unlocks it nor opens the buy window.
            Assert.False(Window<UIBaseWindow>("BuyBooster").IsWindowOpen());

            // Winning level 5 unlocks the hammer at 6: three are given with their tutorial key.
            Progress.Match3Level = 5;
            Game.CompleteMatch3Level(1, 0);
            Assert.False(Game.IsBoosterLocked(BoosterType.Hammer));
            Assert.Equal(3, Game.GetBoosterCount(BoosterType.Hammer));
            Assert.True(Game.FUE.IsFUEScheduled("unlock_booster_hammer"));
            tasks.OnBoosterButtonClick(BoosterType.Hammer);
            Assert.True(Game.IsBoosterSelected(BoosterType.Hammer));
            // A second click on the same booster clears the selection.
            tasks.OnBoosterButtonClick(BoosterType.Hammer);
            Assert.False(Game.IsBoosterSelected(BoosterType.Hammer));

            for (int i = 0; i < 3; i++)
            {
                Assert.True(Game.UseBooster(BoosterType.Hammer));
            }
            // With all three used, a fourth use fails and no booster of any kind remains.
            Assert.False(Game.UseBooster(BoosterType.Hammer));
            Assert.False(Game.IsAnyBoosterExists());

            // None left: three are bought for their price, not without it.
            Assert.False(Game.TryBuy3Boosters(BoosterType.Hammer));
            Game.AddRewardCoins(100);
            Assert.True(Game.TryBuy3Boosters(BoosterType.Hammer));
            Assert.Equal(3, Game.GetBoosterCount(BoosterType.Hammer));
            // The purchase itself leaves the hammer unselected, since one click afterwards selects
            // it.
            tasks.OnBoosterButtonClick(BoosterType.Hammer);
            Assert.True(Game.IsBoosterSelected(BoosterType.Hammer));
            // Three boosters cost GetBoosterPrice once, not three times, taken from the 100 coins
            // added.
            Assert.Equal(100 - ResourceManager.GetGameSettings().GetBoosterPrice(BoosterType.Hammer), Game.GetCoins());
            save = SaveAndRead(run);
        }
        using (var run = new GameRun())
        {
            EnterGarden(run, save);
            Assert.Equal(3, Game.GetBoosterCount(BoosterType.Hammer));
            // The count survives the save, but the selection does not.
            Assert.False(Game.IsBoosterSelected(BoosterType.Hammer));
        }
    }

    [Fact]
    public void RewardsFromDataAreGrantedWithTheirIconsTextsAndEligibility()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            // Two hearts off leave 3, so the one-life refill in the list gives 4 and the full
            // refill later gives 5.
            Game.RemoveOneHeart();
            Game.RemoveOneHeart();
            // Amounts are JSON strings here, and each id picks a reward kind: coins, a lightning
            // booster and one life.
            var list = new RewardsList(JSONNode.Parse("[{\"id\":\"coins\",\"amount\":\"30\"},{\"id\":\"BoosterLightning\",\"amount\":\"2\"},{\"id\":\"oneliverefill\",\"amount\":\"1\"}]").AsArray);
            list.ReceiveAllRewards();
            Assert.Equal(30, Game.GetCoins());
            Assert.Equal(2, Game.GetBoosterCount(BoosterType.Lightning));
            Assert.Equal(4, Game.GetHearts());
            Assert.Equal(30, list.GetCoinsReward().GetAmount());
            Assert.Equal(new[] { "coins", "lightning", "oneliverefill" }, list.Rewards.ConvertAll(r => r.GetUIPrefabName()));
            Assert.Equal("booster_lightning", list.Rewards[1].GetUIPrefabNameSpecialOffers());
            // The lives refill shows no amount text, unlike the coins and booster rewards.
            Assert.Equal(new[] { "30", "2", "" }, list.Rewards.ConvertAll(r => r.GetUIText()));

            BaseReward refill = BaseReward.CreateRewardByType(RewardType.LivesRefill, 1);
            Assert.Equal("lives_refill", refill.GetUIPrefabName());
            refill.ReceiveReward();
            Assert.Equal(5, Game.GetHearts());
            new BoostsPackReward(new List<BoosterReward> { new BoosterReward(BoosterType.Hammer, 1), new BoosterReward(BoosterType.TwoBombs, 2) }).ReceiveReward();
            Assert.Equal(2, Game.GetBoosterCount(BoosterType.TwoBombs));

            // Pet rewards: the magic box's own data, and a random coins reward with its bounds.
            List<RewardWithWeight> cat = Game.MagicBox.GetPetAnimalByName("Cat").PetAnimalRewards;
            Assert.Equal(new[] { 3, 1 }, cat.ConvertAll(r => r.weight));
            Assert.IsType<BoosterReward>(cat[1].reward);
            var pet = new PetAnimal();
            pet.ReadPetRewards(XmlReader.Create(new StringReader("<pet><rewardwithweight type=\"randomcoins\" weight=\"1\" amount=\"0\" mincoins=\"10\" maxcoins=\"12\"/></pet>")));
            pet.PetAnimalRewards[0].reward.ReceiveReward();
            // The bounds in the XML decide the coins: the 30 already held plus 10 to 12 gives 40
            // to 42.
            Assert.InRange(Game.GetCoins(), 40, 42);

            var dress = new DressReward("AliceSummer");
            Assert.True(dress.IsReceivableFromDCh());
            Assert.False(new DressReward("NoSuchDress").IsReceivableFromDCh());
            dress.ReceiveReward();
            Assert.True(Game.MagicBox.GetCharacterSkinByName("AliceSummer").Unlocked);
            // Once the skin is unlocked, IsReceivableFromDCh turns false for it.
            Assert.False(dress.IsReceivableFromDCh());
            Assert.True(new AnimalReward("Cat").IsReceivableFromDCh());
        }
    }

    [Fact]
    public void ADressRequirementIsCompletedOnceItsSkinIsUnlocked()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            var summer = new DressRequirement("AliceSummer");
            Assert.True(new DressRequirement("AliceDefault").IsCompleted());
            Assert.False(summer.IsCompleted());
            // An unknown skin name counts as not completed.
            Assert.False(new DressRequirement("NoSuchDress").IsCompleted());
            new DressReward("AliceSummer").ReceiveReward();
            Assert.True(summer.IsCompleted());
        }
    }

    [Fact]
    public void AnAbsenceOfDaysBringsItsReturnBonusMailWhoseClaimGrantsTheRewards()
    {
        string save;
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Game.AddMail("MissingFor3Days");
            StorageController.Instance.SaveAll(false);
            LocalStorage local = GlobalStorageController.Instance.LocalStorage;
            JSONClass saved = local.GetLocalSaves();
            // Moves the save time eight days back, 8 × 86,400 = 691,200 seconds, as if the player
            // had been away that long.
            saved["Progress"]["SaveTime"].AsInt = DateTimeUtils.GetCurrentTime() - 8 * 86400;
            local.SaveUserProgress(saved);
            // The file is read after SaveUserProgress, so the next run starts from the back-dated
            // save.
            save = File.ReadAllText(Path.Combine(run.SaveFolder, "data.json"));
        }
        using (var run = new GameRun())
        {
            EnterGarden(run, save);
            var popup = Window<UIBaseMailPopup>("ReturnBonusMail");
            // The eight-day absence opens the return bonus popup at entry, and its claim gives one
            // hammer and 200 coins.
            Assert.True(popup.IsWindowOpen());
            popup.OnClaimButtonClick();
            Assert.False(popup.IsWindowOpen());
            Assert.Equal(1, Game.GetBoosterCount(BoosterType.Hammer));
            Assert.Equal(200, Game.GetCoins());

            // A mail not in the list is not claimed; the saved one is, once.
            Assert.Equal(new[] { "MissingFor3Days" }, Game.GetMailIds());
            Game.ClaimMail(Game.MailSystem.GetMailById("MissingFor14Days"));
            Assert.Equal(200, Game.GetCoins());
            Mail mail = Game.MailSystem.GetMailById("MissingFor3Days");
            Game.ClaimMail(mail);
            Game.ClaimMail(mail);
            // The second claim of the same mail adds nothing: 200 + 100 = 300, and the mail list
            // is then empty.
            Assert.Equal(300, Game.GetCoins());
            Assert.Empty(Game.GetMailIds());
        }
    }

    [Fact]
    public void WonLevelsBringTheFacebookRateUsFollowUsAndInviteReminders()
    {
        var urls = new List<string>();
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Application.logMessageReceived += (text, stack, type) =>
            {
                // Keeps whatever follows the 21-character prefix "Application.OpenURL: ", so urls
                // holds each opened address in order.
                if (text.StartsWith("Application.OpenURL: ")) urls.Add(text.Substring(21));
            };
            Progress.Match3Level = 14;
            SceneLoader.Instance.TryStartMatch3();
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene"));
            // Winning level 14 moves the player to 15, the level that the rate-us popup records.
            Game.CompleteMatch3Level(1, 0);
            SceneLoader.Instance.LoadGarden();
            Assert.True(run.RunUntil(GameRun.GardenReady));

            Assert.True(Window<UIBaseWindow>("FacebookReminder").IsWindowOpen());
            Assert.Equal(1, Progress.FacebookReminderAttemtsCount);
            var rateUs = Window<UIRateUsPopup>("RateUs");
            Assert.True(rateUs.IsWindowOpen());
            Assert.Equal(15, Progress.LastLevelWithRateUs);
            rateUs.OnRateButtonClick();
            Assert.True(Progress.EverClickRateUs);
            Assert.StartsWith("https://play.google.com/store/apps/", urls[0]);

            Progress.Match3Level = 25;
            Game.CheckForLevelCompletedReminders();
            // Once rating has been clicked, the rate-us popup stays closed at level 25.
            Assert.False(rateUs.IsWindowOpen());
            var followUs = Window<UIFollowUsPopup>("FollowUs");
            Assert.True(followUs.IsWindowOpen());
            followUs.OnFollowButtonClick();
            // The balance equals the follow reward exactly, as no other coins were earned in this
            // run.
            Assert.Equal(ResourceManager.GetGameSettings().follow_us_reward_value, Game.GetCoins());
            Assert.Equal(followUs.pageUrl, urls[1]);
            Assert.Equal(2, Progress.FacebookReminderAttemtsCount);

            // The reminder's login brings the one-time Facebook bonus.
            Start.Taps.Apply("UIRoot/FacebookReminder OnLoginButtonClick");
            Assert.True(run.RunUntil(FacebookActions.IsFacebookLoggedIn));
            // The login adds the 100-coin Facebook bonus on top of the follow reward.
            Assert.Equal(ResourceManager.GetGameSettings().follow_us_reward_value + 100, Game.GetCoins());
            Progress.Match3Level = 30;
            Game.CheckForLevelCompletedReminders();
            Assert.Equal(1, Progress.InviteFriendsAttemtsCount);
            // With the player logged in, level 30 counts an invite reminder, and the Facebook
            // reminder count stays at 2.
            Assert.Equal(2, Progress.FacebookReminderAttemtsCount);
        }
    }

    [Fact]
    public void Match3ResultsMoveTheLevelRewardsStreaksAndHearts()
    {
        string save;
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Game.Match3LevelStarted(true);
            // As the checks expect, the first argument adds stars and the second coins: a fresh
            // game's one star plus 2 gives 3, and 0 plus 25 gives 25, while the level moves to 2.
            Game.CompleteMatch3Level(2, 25);
            Assert.Equal(2, Game.GetMatch3Level());
            Assert.Equal(3, Game.GetStars());
            Assert.Equal(25, Game.GetCoins());
            Assert.Equal(25, UIGameWindow.LastMoneyChange);
            Assert.Equal(1, Game.GetWinningStreakValue());

            Game.LoseMatch3Level("lost");
            // A loss costs one heart, ends the winning streak and clears the started flag.
            Assert.Equal(4, Game.GetHearts());
            Assert.Equal(0, Game.GetWinningStreakValue());
            Assert.Equal(1, Game.GetLosingStreakValue());
            Assert.False(Game.IsMatch3LevelWasStarted());

            Game.Match3LevelStarted(true);
            Game.QuitMatch3Level();
            Assert.True(run.RunUntil(GameRun.GardenReady));
            // After a quit, the cached save must show the level as no longer started.
            Assert.False(GlobalStorageController.Instance.LocalStorage.CachedUserProgress["Progress"]["Match3LevelStarted"].AsBool);

            // A level left unfinished when the game closed costs a heart at the next start.
            Game.Match3LevelStarted(true);
            save = SaveAndRead(run);
        }
        using (var run = new GameRun())
        {
            EnterGarden(run, save);
            // The interrupted level costs one heart on top of the earlier loss: 5 - 1 - 1 = 3.
            Assert.Equal(3, Game.GetHearts());
            Assert.False(Game.IsMatch3LevelWasStarted());
            Assert.Equal(2, Game.GetMatch3Level());
        }
    }

    [Fact]
    public void UserInputIsStoredByKeyAndSaved()
    {
        using (var run = new GameRun())
        {
            EnterGarden(run);
            Game.SetUserInput("name", "Ann");
            Game.SetUserInput("pet", "Rex");
            // The saved block below lists name and then pet, in the order they were set.
            Game.SetUserInput("", "ignored");
            Assert.Equal("Ann", Game.GetUserInput("name"));
            // A key that was never set reads back as an empty string.
            Assert.Equal("", Game.GetUserInput("missing"));
            StorageController.Instance.SaveAll(false);
            JSONNode saved = GlobalStorageController.Instance.LocalStorage.GetLocalSaves()["InputBlock"];
            Assert.Equal("name=Ann pet=Rex", saved[0]["id"] + "=" + saved[0]["value"] + " " + saved[1]["id"] + "=" + saved[1]["value"]);
        }
    }
}
