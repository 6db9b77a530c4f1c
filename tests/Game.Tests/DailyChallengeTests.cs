/*
 * Feeds daily challenges to the game through a test events.json and follows them through loading,
 * the journal, expiry, play and a restart. GardenWith serves the entries built by Challenge, with
 * start and end in Unix seconds, enters the garden and waits until the challenge system holds one.
 * Tests then tap through the journal and compare the system's dictionaries, the saved history and
 * the journal rows.
 */
using System.Linq;
using System.Threading;
using Assets.Scripts.Core;
using Match3Engine;
using UnityEngine;
using Xunit;

public class DailyChallengeTests
{
    private static string Challenge(string id, string type, int start, int end)
    {
        // Builds one entry by concatenation with no escaping, so id and type must not contain
        // quotes; Challenge("a", "row", 10, 20) gives {"id":"a","type":"row","start":10,"end":20}.
        return "{\"id\":\"" + id + "\",\"type\":\"" + type + "\",\"start\":" + start + ",\"end\":" + end + "}";
    }

    private static GameRun GardenWith(params string[] challenges)
    {
        // The run is returned undisposed for the caller's using block; RunUntil waits until at
        // least one challenge has been parsed from the served file.
        var run = new GameRun(serverData: AnalyticsSocialTests.ServerFolder("events.json", "[" + string.Join(",", challenges) + "]"));
        AnalyticsSocialTests.ToGarden(run);
        Assert.True(run.RunUntil(() => GameController.Instance.DailyChallenges.GetDailyChallenges().Count > 0));
        return run;
    }

    [Fact]
    public void ChallengesLoadFromTheServerAndExpireOnTime()
    {
        int now = DateTimeUtils.GetCurrentTime();
        // dc_normal ends two seconds after now and expires in the loop below, dc_loss ended ten
        // seconds ago, and dc_bonus has a type the system skips.
        using (var run = GardenWith(Challenge("dc_row", "row", now - 100, now + 3600), Challenge("dc_normal", "normal", now - 100, now + 2),
            Challenge("dc_loss", "loss", now - 7200, now - 10), Challenge("dc_bonus", "bonus", now - 100, now + 3600)))
        {
            DailyChallengeSystem system = GameController.Instance.DailyChallenges;
            DailyChallenge normal = system.GetDailyChallenges()["dc_normal"];
            Start.Taps.Apply("UIRoot/GameUI/notificationsPanel OnChallengeElementClick");
            var rows = GameObject.Find("UIRoot/Journal/Quests/Challenges").GetComponentsInChildren<UIDailyChallengeItem>();
            UIDailyChallengeItem row = rows.Single(x => x.name == "dc_normal");

            // The unknown type is skipped; the challenge that has already ended is failed; the journal lists the others.
            Assert.Equal(new[] { "dc_loss", "dc_normal", "dc_row" }, system.GetDailyChallenges().Keys.OrderBy(k => k));
            Assert.Equal(new[] { "dc_normal", "dc_row" }, rows.Select(x => x.name).OrderBy(k => k));
            Assert.Equal(DailyChallengeState.Failed, StorageController.Instance.DCHistory.GetItemById("dc_loss").CurrentState);
            Assert.True(UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").notificationsPanel.challengeElement.activeSelf);
            Assert.Equal("Win 3 levels", row.descriptionTextElement.text);
            Assert.Equal("0/3", row.progressTextElement.text);

            // Up to 100 steps 50 ms apart allow about five seconds for the two-second challenge to
            // end; the loop stops once row compares equal to null, which the check after it
            // expects.
            for (int i = 0; i < 100 && row != null; i++)
            {
                Thread.Sleep(50);
                Player.Step();
            }

            Assert.True(normal.Expired && row == null);
            Assert.Equal(DailyChallengeState.Failed, StorageController.Instance.DCHistory.GetItemById("dc_normal").CurrentState);
            // Only dc_row is still available, because dc_normal has expired and dc_loss was failed
            // at load.
            Assert.Equal(new[] { "dc_row" }, system.GetAvailableDailyChallenges().Keys);
        }
    }

    [Fact]
    public void AChallengeStartedPlaysItsLevelsCountsWinsAndKeepsItsHistory()
    {
        int now = DateTimeUtils.GetCurrentTime();
        using (var run = GardenWith(Challenge("dc_normal", "normal", now - 100, now + 3600), Challenge("dc_row", "row", now - 100, now + 3600)))
        {
            DailyChallengeSystem system = GameController.Instance.DailyChallenges;
            DailyChallenge normal = system.GetDailyChallenges()["dc_normal"];
            Start.Taps.Apply("UIRoot/GameUI/notificationsPanel OnChallengeElementClick");
            // Opens dc_normal from the journal, and the next tap presses Play in its progress
            // popup, which starts the challenge.
            Start.Taps.Apply("UIRoot/Journal/Quests/Challenges/dc_normal OnButtonClick");
            Start.Taps.Apply("UIRoot/ChallengeProgressPopup OnPlayButtonClick");

            Assert.Same(normal, system.GetCurrentPlayingChallenge());
            Assert.True(StorageController.Instance.DCHistory.GetItemById("dc_normal").Match3LevelStarted);
            // The challenge plays a sequence of three levels beginning at level 1.
            Assert.True(run.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Match3Scene" && LevelLoadController.LoadedLevelNum == 1 && LevelLoadController.CurrSequenceLength == 3));
            new LevelAnalyticsCollector(1).OnLevelCompleted(4);
            normal.StartMatch3Level(true);
            new LevelAnalyticsCollector(2).OnLevelCompleted(2);
            Assert.Equal(2, normal.GetCurrentMatch3UnlockCount());

            // The app stops during the third level: at the next load it counts as lost ("normal": one
            // won level back), and the row challenge, interrupted the same way, starts again.
            normal.StartMatch3Level(true);
            StorageController.Instance.DCHistory.UpdateDailyChallengeHistoryItem("dc_row", 2, DailyChallengeState.InProgress, now + 3600, true);
            // Both challenges are saved mid-level; dc_normal is then removed from memory, so
            // ReadAll can only restore it from the save.
            StorageController.Instance.SaveAll(true);
            StorageController.Instance.DCHistory.RemoveById("dc_normal");
            StorageController.Instance.ReadAll();
            system.LoadDailyChallengesFromServer();

            // Reloading builds new challenge objects, so the wait is for a dc_normal other than
            // the old instance.
            Assert.True(run.RunUntil(() => system.GetDailyChallenges()["dc_normal"] != normal));
            Assert.Null(system.GetCurrentPlayingChallenge());
            // Two wins minus the lost third level leave 1, and dc_row starts over at 0.
            Assert.Equal(1, system.GetDailyChallenges()["dc_normal"].GetCurrentMatch3UnlockCount());
            Assert.Equal(0, system.GetDailyChallenges()["dc_row"].GetCurrentMatch3UnlockCount());
            Assert.False(StorageController.Instance.DCHistory.GetItemById("dc_normal").Match3LevelStarted);
        }
    }
}
