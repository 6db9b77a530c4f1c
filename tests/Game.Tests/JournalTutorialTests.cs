/*
 * Checks the quest journal and the first-use tutorials through the Garden helpers and direct calls
 * on GameController, QuestSystem and the UI windows. Hint reads a non-public field of a window by
 * reflection, and its bool overload reports whether that field's GameObject is active. The journal
 * test plays in one run, keeps its save folder, and starts a second run on the same folder, so
 * everything it asserts has to come back from the save. The tutorial tests complete levels or
 * quests, reload the garden, and check which overlays show, which tutorials stay scheduled, and
 * what each overlay button leaves behind.
 */
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using TMPro;
using UnityEngine;
using Xunit;

public class JournalTutorialTests
{
    private static T Hint<T>(object window, string field)
    {
        // GetField returns null for a misspelled or renamed field, and the call then throws, so
        // the test fails at this lookup.
        return (T)window.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
    }

    private static bool Hint(object window, string field)
    {
        return Hint<GameObject>(window, field).activeSelf;
    }

    [Fact]
    public void TheJournalShowsTheSavedPhotosFriendsFragmentsDayAndProgressAfterARestart()
    {
        // The folder path is kept past the first run's Dispose, so the second Garden.Start opens
        // the same save.
        string save;
        using (var run = Garden.Start())
        {
            GameController.Instance.CompleteMatch3Level(9, 0);
            foreach (string name in new[] { "repair_fountain", "plant_flowers", "fix_bench" })
            {
                QuestSystem.Instance.TryStartQuest(Garden.Quest(name));
                // Each quest is started, its timer is restarted at the current time and the garden
                // is settled before the next quest begins.
                Garden.Quest(name).RestartTimer(DateTimeUtils.GetCurrentTime());
                Player.RunFrames(1);
                Garden.Settle(run);
            }
            save = run.SaveFolder;
        }
        using (var run = Garden.Start(save))
        {
            // The gardener that a stage added is saved and spawned again.
            Assert.NotNull(GameController.Instance.GetCharacterByName("Gardener"));
            UIQuestJournalWindow journal = Garden.OpenJournal();
            Assert.True(journal._journalQuestsTab.isOn);
            Assert.Equal("Day 2", journal.DayNumberText.text);
            Assert.Equal(new[] { "clean_path", "spring_tree" }, Garden.Names(journal.questsContainer.questsRoot));
            Assert.Equal("Clean the path", journal.questsContainer.GetFirstQuestElement().titleText.text);
            // One of two daily quests is done. The fill amount is read after 30 frames and must
            // equal 1/2 = 0.5.
            Assert.Equal("1/2", journal.dailyQuestProgress.progressText.text);
            Player.RunFrames(30);
            Assert.Equal(0.5f, journal.dailyQuestProgress.fillImage.fillAmount);

            Assert.Equal(new[] { "story_fountain" }, Garden.Names(journal.storyPhotosContainer.photosRoot));
            Transform friends = journal.journalFriendsContainer.friendsRoot;
            // The gardener shows its name and no lock. The cat shows "???" with its Locked object
            // active.
            Assert.Equal(new[] { "gardener", "cat" }, Garden.Names(friends));
            Assert.Equal("Gardener", friends.Find("gardener/Name").GetComponent<TMP_Text>().text);
            Assert.False(friends.Find("gardener/Locked").gameObject.activeSelf);
            Assert.Equal("???", friends.Find("cat/Name").GetComponent<TMP_Text>().text);
            Assert.True(friends.Find("cat/Locked").gameObject.activeSelf);
            Transform photo = journal.historicalPhotosContainer.photosRoot.Find("old_garden");
            // The counter reads 1/3, and only the first of the photo's pieces is active.
            Assert.Equal("1/3", photo.Find("Counter").GetComponent<TMP_Text>().text);
            Assert.True(photo.Find("old_garden_1").gameObject.activeSelf);
            Assert.False(photo.Find("old_garden_2").gameObject.activeSelf);

            // Opening the story photo tab turns the quests tab off, so only one tab is on at a
            // time.
            journal.OpenStoryPhotoTab(true);
            Assert.True(journal._journalStoryPhotoTab.isOn);
            Assert.False(journal._journalQuestsTab.isOn);
        }
    }

    [Fact]
    public void ScheduledTutorialsShowOnTheNextGardenLoadAndTheHintArrowsFollowTheStars()
    {
        using (var run = Garden.Start())
        {
            UIGameWindow hud = Garden.Window<UIGameWindow>("GameUI");
            // At first the journal button hint is on and the match-3 hint is off. Completing the
            // first quest and clicking the history photos tab swaps them.
            Assert.True(Hint(hud, "_fueJournalButton"));
            Assert.False(Hint(hud, "_fueMatch3Button"));

            UIQuestJournalWindow journal = Garden.OpenJournal();
            Assert.True(Hint(journal, "_fueJournalQuestElement"));
            journal.questsContainer.GetFirstQuestElement().OnButtonCompleteClick();
            Garden.Settle(run);
            Garden.Window<UIGameFUEWindow>("GameFUE").GetComponentInChildren<UIFUEObjectStoryPhotos>().OnHistoryPhotosTabClick();
            journal.CloseWindow();
            Assert.False(Hint(hud, "_fueJournalButton"));
            Assert.True(Hint(hud, "_fueMatch3Button"));

            // Levels 2 and 4 schedule the history photos and recustomization tutorials.
            for (int i = 0; i < 4; i++)
            {
                GameController.Instance.CompleteMatch3Level(0, 0);
            }
            SceneLoader.Instance.LoadGarden();
            // The scheduled tutorial appears only after the garden loads again, so the test waits
            // for the FUE window before reading the overlays.
            Assert.True(run.RunUntil(() => GameController.Instance.FUE.IsFUEWindowVisible()));
            Garden.Settle(run);
            Assert.Equal(new[] { "history_photos" }, Garden.Overlays());
            journal = Garden.Window<UIQuestJournalWindow>("Journal");
            Assert.True(journal.IsWindowOpen());
            var history = Garden.Window<UIGameFUEWindow>("GameFUE").GetComponentInChildren<UIFUEObjectHistoryPhotos>();
            history.OnHistoryPhotosTabClick();
            // Clicking the tab moves the history photos tutorial to its second stage and turns the
            // journal's history photos tab on.
            Assert.True(history.stages[1].activeSelf);
            Assert.True(Hint<UnityEngine.UI.Toggle>(journal, "_journalHistoryPhotosTab").isOn);
            history.OnCloseButtonClick();
            Assert.False(GameController.Instance.FUE.IsFUEScheduled("history_photos"));
            // The bench is not built yet: its tutorial waits.
            Assert.True(GameController.Instance.FUE.IsFUEScheduled("recustomization"));

            journal.CloseWindow();
            // One more level completed, and the match-3 button then shows the hammer booster
            // overlay. Its button selects the hammer and closes the FUE window.
            GameController.Instance.CompleteMatch3Level(0, 0);
            Garden.Window<UIGameWindow>("GameUI").OnStartMatch3ButtonClick();
            Player.RunFrames(1);
            Assert.Equal(new[] { "unlock_booster_hammer" }, Garden.Overlays());
            Garden.Window<UIGameFUEWindow>("GameFUE").GetComponentInChildren<UIFUEObjectUnlockBooster>().OnBoosterButtonClick();
            Assert.True(GameController.Instance.IsBoosterSelected(BoosterType.Hammer));
            Assert.False(GameController.Instance.FUE.IsFUEWindowVisible());
        }
    }

    [Fact]
    public void TheCustomizationTutorialPicksAFreeSkinInTheOpenWindowAndTheRecustomizationOneEndsAtTheBenchIconNotByTheBackKey()
    {
        using (var run = Garden.Start())
        {
            Garden.FinishTheFirstQuests(run);
            Start.Taps.Apply("UIRoot/GameUI OpenJournal");
            Start.Taps.Apply("UIRoot/Journal/Quests/List/fix_bench OnButtonCompleteClick");
            Garden.Settle(run);
            Assert.Equal(new[] { "customization" }, Garden.Overlays());
            // The tap picks a skin in the open customization window, and accepting it leaves the
            // bench on bench_red with the tutorial closed.
            Start.Taps.Apply("UIRoot/GameFUE/customization OnCustomizeButtonClick 1");
            Start.Taps.Apply("UIRoot/CustomizeBuilding OnAcceptButtonClick");
            Assert.Equal("bench_red", GameController.Instance.Locations.GetBuildingByName("bench").CurrentSkin);
            Assert.False(GameController.Instance.FUE.IsFUEWindowVisible());

            // The level is set to 4 and one more level is completed before the garden reloads,
            // which schedules recustomization now that the bench exists.
            StorageController.Instance.Progress.Match3Level = 4;
            GameController.Instance.CompleteMatch3Level(0, 0);
            SceneLoader.Instance.LoadGarden();
            Assert.True(run.RunUntil(() => GameController.Instance.FUE.IsFUEWindowVisible()));
            Garden.Settle(run);
            Assert.Equal(new[] { "recustomization" }, Garden.Overlays());
            // Back leaves the tutorial open. Only a click on the bench icon ends it, and that
            // click returns the camera's minimum command priority to Default.
            Start.Taps.Apply("back");
            Player.RunFrames(1);
            Assert.True(Garden.Window<UIGameFUEWindow>("GameFUE").IsWindowOpen());
            Start.Taps.Apply("UIRoot/GameUI/iconsContainer/bench click");
            Player.RunFrames(2);
            Assert.False(GameController.Instance.FUE.IsFUEWindowVisible());
            Assert.Equal(CameraController.CommandPriority.Default, Object.FindObjectOfType<CameraController>().MinCommandPriority);
        }
    }
}
