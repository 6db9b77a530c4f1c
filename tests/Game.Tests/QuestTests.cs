/*
 * Drives a running game through its quests in the garden. Garden starts a GameRun, which may first
 * receive an earlier run's data.json. It then presses Play and waits until the game has started
 * and the action queue is idle. The tests start quests, click journal rows and advance frames,
 * then check quest states, stars, chapter days, journal unlocks and the overlays in the GameFUE
 * window. Settle is the barrier after each step that queues stages, so checks made after it see
 * what those stages did. The first test disposes one run and starts a second from its save folder,
 * to check that a building timer survives a restart.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The garden as the start reaches it: Play on the start screen, then the garden settled.</summary>
public static class Garden
{
    /// <summary>A run in a fresh folder, or in one holding the save of an earlier run.</summary>
    public static GameRun Start(string earlierSave = null)
    {
        // The earlier save is copied in before Play is pressed, so the game started below reads it
        // from the new run's folder.
        var run = new GameRun();
        if (earlierSave != null)
        {
            // File.Copy without the overwrite flag throws if the target exists, so this relies on
            // a fresh run's folder having no data.json yet.
            File.Copy(Path.Combine(earlierSave, "data.json"), Path.Combine(run.SaveFolder, "data.json"));
        }
        SceneLoader.Instance.StartGame();
        // Asserting the RunUntil result makes a timeout fail here, not at some later check that
        // would be harder to read.
        Assert.True(run.RunUntil(() => GameController.HasInstance && GameController.Instance.GameStarted));
        Settle(run);
        return run;
    }

    /// <summary>Frames until no location loads and no stage runs.</summary>
    public static void Settle(GameRun run)
    {
        // The fixed frames let work queued by the previous step begin before the idle check.
        // Without them the check could pass at once, before a stage has even started.
        Player.RunFrames(5);
        // Both flags must be false together. While the ActionManager is paused or running, queued
        // stages can still change quests, overlays or the journal.
        Assert.True(run.RunUntil(() => !ActionManager.Instance.IsPaused && !ActionManager.Instance.IsRunning));
    }

    public static T Window<T>(string name) where T : UIBaseWindow
    {
        // Looks the window up by its name and returns it as T.
        return UIMainController.Instance.GetWindow<T>(name);
    }

    public static UIQuestJournalWindow OpenJournal()
    {
        // Opens the journal through the game window's own button handler, then lets one frame pass
        // so the journal window is shown before it is returned.
        Window<UIGameWindow>("GameUI").OpenJournal();
        Player.RunFrames(1);
        return Window<UIQuestJournalWindow>("Journal");
    }

    public static string[] Names(Transform root)
    {
        // Only direct children whose own activeSelf flag is set are listed, in sibling order, so
        // callers' array comparisons also check the order of the rows.
        return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
    }

    /// <summary>The overlays the GameFUE window holds.</summary>
    public static string[] Overlays()
    {
        // An overlay counts as shown when it is an active direct child of the GameFUE window.
        return Names(Window<UIGameFUEWindow>("GameFUE").transform);
    }

    /// <summary>Level 10 reached, the first two quests done and the tutorial overlay they leave closed.</summary>
    public static void FinishTheFirstQuests(GameRun run)
    {
        // Completes match-3 level index 9, which the summary calls reaching level 10.
        GameController.Instance.CompleteMatch3Level(9, 0);
        foreach (string name in new[] { "repair_fountain", "plant_flowers" })
        {
            // The TryStartQuest result is not checked. Restarting the timer with the current time
            // makes a building quest end on the next frame, as the first test shows for
            // plant_flowers.
            QuestSystem.Instance.TryStartQuest(Quest(name));
            Quest(name).RestartTimer(DateTimeUtils.GetCurrentTime());
            Player.RunFrames(1);
            Settle(run);
        }
        // Closing the overlay leaves Overlays() empty for the caller's later checks.
        Window<UIGameFUEWindow>("GameFUE").CloseWindow();
    }

    public static Quest Quest(string name)
    {
        // Returns the QuestSystem's own Quest object, so a Status read later reflects changes made
        // after this call.
        return QuestSystem.Instance.GetQuestByName(name);
    }
}

/// <summary>
/// Each test owns its GameRun inside a using block, so every test starts from its own save folder.
/// </summary>
public class QuestTests
{
    [Fact]
    public void TheJournalStartsQuestsForStarsAndTheSavedTimerEndsAfterARestart()
    {
        // The folder path outlives the first run: the second Start copies data.json from it after
        // that run has been disposed.
        string save;
        using (var run = Garden.Start())
        {
            UIQuestJournalWindow journal = Garden.OpenJournal();
            Transform rows = journal.questsContainer.questsRoot;
            // The journal starts with these two rows, in this order.
            Assert.Equal(new[] { "repair_fountain", "spring_tree" }, Garden.Names(rows));

            // One star is not enough for the event quest: nothing changes.
            rows.Find("spring_tree").GetComponent<UIQuestElement>().OnButtonCompleteClick();
            // The click on the event quest is refused, so its status and the star count both stay
            // as they were.
            Assert.Equal(Quest.State.Available, Garden.Quest("spring_tree").Status);
            Assert.Equal(1, GameController.Instance.GetStars());

            // Completing repair_fountain spends the one star: 1 becomes 0.
            rows.Find("repair_fountain").GetComponent<UIQuestElement>().OnButtonCompleteClick();
            Assert.Equal(Quest.State.Complete, Garden.Quest("repair_fountain").Status);
            Assert.Equal(0, GameController.Instance.GetStars());
            Garden.Settle(run);
            // After settling, the completed quest's row is gone and plant_flowers is appended
            // after spring_tree.
            Assert.Equal(new[] { "spring_tree", "plant_flowers" }, Garden.Names(rows));

            // Completing level 3 brings a star back. plant_flowers then starts in Building rather
            // than Complete, because it runs a timer.
            GameController.Instance.CompleteMatch3Level(3, 0);
            Assert.True(QuestSystem.Instance.TryStartQuest(Garden.Quest("plant_flowers")));
            Assert.Equal(Quest.State.Building, Garden.Quest("plant_flowers").Status);
            // Two frames pass before disposal. The second run still finds plant_flowers Building,
            // so the started quest reached the saved data.json.
            Player.RunFrames(2);
            save = run.SaveFolder;
        }
        using (var run = Garden.Start(save))
        {
            Quest flowers = Garden.Quest("plant_flowers");
            Assert.Equal(Quest.State.Building, flowers.Status);
            // The restored timer has neither expired nor grown beyond 20: the remaining time must
            // lie between 1 and 20.
            Assert.InRange(flowers.GetRemainingTime(), 1, 20);
            Assert.Equal(Quest.State.Complete, Garden.Quest("repair_fountain").Status);
            // The star from level 3 was saved, and the spent star stayed spent.
            Assert.Equal(1, GameController.Instance.GetStars());
            Assert.Equal(1, QuestSystem.Instance.GetCurrentChapter().CurrentDayId);

            // Ending the timer now completes the quest on the next frame, which moves the chapter
            // from day 1 to day 2 and makes fix_bench available.
            flowers.RestartTimer(DateTimeUtils.GetCurrentTime());
            Player.RunFrames(1);
            Assert.Equal(Quest.State.Complete, flowers.Status);
            Assert.Equal(2, QuestSystem.Instance.GetCurrentChapter().CurrentDayId);
            Assert.Equal(Quest.State.Available, Garden.Quest("fix_bench").Status);
        }
    }

    [Fact]
    public void QuestStagesUnlockTheJournalAddTheGardenerAndShowAndHideOverlays()
    {
        using (var run = Garden.Start())
        {
            GameController.Instance.CompleteMatch3Level(9, 0);
            Assert.True(QuestSystem.Instance.TryStartQuest(Garden.Quest("repair_fountain")));
            // IsRunning is already true right after TryStartQuest returns, so the quest's stages
            // are queued at once rather than on a later frame.
            Assert.True(ActionManager.Instance.IsRunning);
            Garden.Settle(run);
            // After settling, the first quest has unlocked exactly one story photo and left
            // exactly one overlay.
            Assert.Equal(new[] { "story_fountain" }, GameController.Instance.Journal.GetUnlockedStoryPhotos().Select(x => x.Id));
            Assert.Equal(new[] { "story_photos" }, Garden.Overlays());

            Quest flowers = Garden.Quest("plant_flowers");
            QuestSystem.Instance.TryStartQuest(flowers);
            flowers.RestartTimer(DateTimeUtils.GetCurrentTime());
            Player.RunFrames(1);
            Garden.Settle(run);
            Assert.True(GameController.Instance.Journal.GetAllJournalFriends().Single(x => x.Id == "gardener").Unlocked);
            // The gardener stage both unlocks the journal friend and places the Gardener character
            // at x = 4.
            Assert.Equal(new Vector3(4, 0, 0), GameController.Instance.GetCharacterByName("Gardener").GetPosition());
            Assert.Contains("journal_friends", Garden.Overlays());

            QuestSystem.Instance.TryStartQuest(Garden.Quest("fix_bench"));
            Garden.Settle(run);
            // fix_bench shows the customization overlay, and clean_path hides it again.
            Assert.Contains("customization", Garden.Overlays());
            QuestSystem.Instance.TryStartQuest(Garden.Quest("clean_path"));
            Garden.Settle(run);
            Assert.DoesNotContain("customization", Garden.Overlays());
            // clean_path also moves the chapter on to chapter1, under the property name
            // CurrentChaperId as it stands.
            Assert.Equal("chapter1", QuestSystem.Instance.CurrentChaperId);
            Assert.Contains("open_journal", Garden.Overlays());

            // The one-time fix force-finishes its stage for a player past level 10.
            StorageController.Instance.Progress.Match3Level = 10;
            // Clearing the applied-fix list makes ApplyFixes treat every fix as not yet applied. A
            // fix already recorded in this run would otherwise be skipped.
            StorageController.Instance.Progress.ProgressFixes.Clear();
            new ProgressFixator().ApplyFixes();
            Assert.True(GameController.Instance.Journal.GetAllJournalFriends().Single(x => x.Id == "cat").Unlocked);
        }
    }

    [Fact]
    public void AStageWhoseConditionFailsIsDroppedAndTheOthersRun()
    {
        using (var run = Garden.Start())
        {
            // Starts from level 10 with both first quests done and the overlay closed, so
            // Overlays() begins empty.
            Garden.FinishTheFirstQuests(run);

            QuestSystem.Instance.TryStartQuest(Garden.Quest("clean_path"));
            Garden.Settle(run);
            // In the previous test the same quest moved to chapter1 and showed open_journal. Here
            // those effects are absent, yet story_bench is still unlocked: only the stage whose
            // condition failed was dropped.
            Assert.Equal("training", QuestSystem.Instance.CurrentChaperId);
            Assert.Empty(Garden.Overlays());
            Assert.Contains("story_bench", GameController.Instance.Journal.GetUnlockedStoryPhotos().Select(x => x.Id));
        }
    }

    [Fact]
    public void StagesOfAQuestFinishedInTheMatch3SceneWaitForTheGarden()
    {
        using (var run = Garden.Start())
        {
            // Level 3 is completed here, not level 9 as in the other tests.
            GameController.Instance.CompleteMatch3Level(3, 0);
            QuestSystem.Instance.TryStartQuest(Garden.Quest("repair_fountain"));
            Garden.Settle(run);
            Quest flowers = Garden.Quest("plant_flowers");
            QuestSystem.Instance.TryStartQuest(flowers);
            // The scene switches to match-3 while plant_flowers is still building.
            SceneLoader.Instance.TryStartMatch3();
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene"));

            flowers.RestartTimer(DateTimeUtils.GetCurrentTime());
            Player.RunFrames(10);
            // The timer ends during match-3 and the quest is Complete. The ActionManager still
            // reports running, because its stages are held back.
            Assert.Equal(Quest.State.Complete, flowers.Status);
            Assert.True(ActionManager.Instance.IsRunning);

            SceneLoader.Instance.LoadGarden();
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "GardenScene"));
            Garden.Settle(run);
            // Only after the garden loads again do the held stages run, showing the
            // journal_friends overlay and adding the Gardener character.
            Assert.Contains("journal_friends", Garden.Overlays());
            Assert.NotNull(GameController.Instance.GetCharacterByName("Gardener"));
        }
    }
}
