/*
 * Each test opens a GameRun in a fresh save folder, drives the game with tap lines and frame
 * steps, and asserts on the window stack, on texts and on the active scene. EnterGarden brings a
 * run from the start screen into the garden, and Tap applies one tap line and then advances frames
 * so that its effects are visible before the next assertion. Two tests change values that a
 * GameRun's reset does not touch: the current language and GeneralSettings.DebugMode. They restore
 * those values in finally blocks, so later tests still start in English with debug mode off.
 */
using System.Text.RegularExpressions;
using Assets.Scripts.Core;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The window system, the language switch, the garden HUD, the small windows and the debug widgets (J39-J41, J44, J45).</summary>
public class InterfaceTests
{
    /// <summary>Plays from the start screen into the garden, as the Start button does.</summary>
    private static UIMainController EnterGarden(GameRun run)
    {
        // The start scene gets a few frames first. The wait then needs two things: the garden
        // scene to be active and StorageController to report isReady. The 30 extra frames let the
        // garden UI run before callers read from it.
        Player.RunFrames(5);
        SceneLoader.Instance.StartGame();
        Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "GardenScene" && StorageController.HasInstance && StorageController.Instance.isReady));
        Player.RunFrames(30);
        return UIMainController.Instance;
    }

    /// <summary>
    /// The default of 10 frames lets a tap's effect settle. Callers pass 1 or 2 frames when they
    /// must see a passing state, such as the loading screen while it is still on top, or the quit
    /// right after Yes.
    /// </summary>
    private static void Tap(string line, int frames = 10)
    {
        Taps.Apply(line);
        Player.RunFrames(frames);
    }

    [Fact]
    public void PopupsReportHowTheyClosedAndTheBackKeyGoesToTheTopWindow()
    {
        using (GameRun run = new GameRun())
        {
            UIMainController ui = EnterGarden(run);
            var game = ui.GetWindow<UIGameWindow>("GameUI");
            var quit = ui.GetWindow<UIQuitGamePopup>("QuitGame");
            Assert.Same(game, ui.GetTopWindow());
            Assert.False(ui.HasWindow("NoSuchWindow"));

            // A child window goes on top; the back key closes it and brings the bottom row back.
            Tap("UIRoot/GameUI OnSettingsButtonClick");
            Assert.Equal("Settings", ui.GetTopWindow().nameId);
            // The journal button animation is off while a child window covers GameUI, and it comes
            // back once that window closes.
            Assert.False(game.journalButtonAnimation.gameObject.activeSelf);
            Tap("back");
            Assert.False(ui.GetWindow("Settings").IsWindowVisible());
            Assert.True(game.journalButtonAnimation.gameObject.activeSelf);

            // Back on GameUI opens the quit popup; back again closes it as denied.
            Tap("back");
            Assert.Same(quit, ui.GetTopWindow());
            Tap("back");
            Assert.False(quit.IsWindowVisible());

            // answer stays null until the popup's callback runs, so the Equal checks prove both
            // that the callback fired and which callback type it reported.
            PopupCallbackType? answer = null;
            quit.OpenPopup(p => answer = p.CallbackType);
            Tap("UIRoot/QuitGame OnNoButtonClick");
            Assert.Equal(PopupCallbackType.Denied, answer);
            Assert.Same(game, ui.GetTopWindow());

            // Interface events reach the open windows: the ad badge follows the ads on offer.
            GameObject adBadge = game.transform.Find("_watchAdElement").gameObject;
            bool offered = GameController.Instance.Ads.IsAdAvailable(AdLocation.Default);
            // The badge is first set to the opposite of the real ad state. The following assert
            // can then pass only if the AdsUpdated notification set the badge again.
            adBadge.SetActive(!offered);
            ui.NotifyActiveWindows(new UIEventsArgs { eventType = UIEventType.AdsUpdated });
            Assert.Equal(offered, adBadge.activeSelf);

            quit.OpenPopup(p => answer = p.CallbackType);
            // Yes ends the game, so only two frames are run before checking the callback and
            // Player.HasQuit.
            Tap("UIRoot/QuitGame OnYesButtonClick", 2);
            Assert.Equal(PopupCallbackType.Accepted, answer);
            Assert.True(Player.HasQuit);
        }
    }

    [Fact]
    public void BackOnTheStartScreenOpensTheQuitPopup()
    {
        using (new GameRun())
        {
            // On the start screen, back puts QuitGame on top. The start screen stays visible
            // beneath it.
            Tap("back");
            Assert.Same(UIMainController.Instance.GetWindow("QuitGame"), UIMainController.Instance.GetTopWindow());
            Assert.True(UIMainController.Instance.GetWindow("StartScreen").IsWindowVisible());
        }
    }

    [Fact]
    public void BackWhileALoadingScreenIsUpLeavesTheLoadGoing()
    {
        using (GameRun run = new GameRun())
        {
            UIMainController ui = EnterGarden(run);
            Tap("UIRoot/GameUI OnStartMatch3ButtonClick");
            // Only one frame after Play, so the loading screen is still the top window when back
            // is pressed. The scene load must then still reach Match3Scene.
            Tap("UIRoot/TasksForLevel OnPlayButtonClick", 1);
            Assert.Same(ui.GetWindow("SceneLoadingScreen"), ui.GetTopWindow());
            Tap("back");
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene"));
        }
    }

    [Fact]
    public void TheLanguageToggleRelabelsTheGardenAndPluralsFollowTheLanguage()
    {
        using (GameRun run = new GameRun())
        {
            try
            {
                UIMainController ui = EnterGarden(run);
                var game = ui.GetWindow<UIGameWindow>("GameUI");
                // These English values are the baseline that the Russian texts are compared
                // against later.
                Assert.Equal("English", Language.CurrentLanguage);
                Assert.Equal("Full", game.heartsTimerTextElement.text);
                Assert.Equal("Collect the gnome", LocalizationUtils.GetPluralized("CollectGnome", "Match3", 1));
                Assert.Equal("Collect the gnomes", LocalizationUtils.GetPluralized("CollectGnome", "Match3", 3));

                Tap("UIRoot/GameUI OnSettingsButtonClick");
                // One toggle tap changes three things: Language.CurrentLanguage, the PlayerPrefs
                // "Language" key and the English toggle, which turns off. It also relabels texts
                // that are already on screen.
                Tap("UIRoot/GameUI/Settings/Russian set_isOn True");
                Assert.Equal("Russian", Language.CurrentLanguage);
                Assert.Equal("Russian", PlayerPrefs.GetString("Language"));
                Assert.False(GameObject.Find("UIRoot/GameUI/Settings/English").GetComponent<UILanguageButton>().ToggleBtn.isOn);
                Assert.Equal("Английский", GameObject.Find("UIRoot/GameUI/Settings/English").GetComponent<UILanguageButton>().TextAct.text);
                Assert.Equal("Полно", game.heartsTimerTextElement.text);
                Assert.Equal("День 1", Language.Get("Day.1", "Quests"));
                // The two arrays pair up by index. 1 and 21 take the _one form, 3 takes _few, and
                // 5 and 11 take _many. The expected text is read through Language.Get, so the loop
                // checks which form is chosen, not its wording.
                string[] gnomes = { "CollectGnome_one", "CollectGnome_few", "CollectGnome_many", "CollectGnome_many", "CollectGnome_one" };
                int[] counts = { 1, 3, 5, 11, 21 };
                for (int i = 0; i < counts.Length; i++)
                {
                    Assert.Equal(Language.Get(gnomes[i], "Match3"), LocalizationUtils.GetPluralized("CollectGnome", "Match3", counts[i]));
                }

                // A language without texts falls back to English; a missing key shows itself.
                Language.SwitchLanguage("Klingon");
                Assert.Equal("English", Language.CurrentLanguage);
                Assert.Equal("Full", game.heartsTimerTextElement.text);
                Assert.Equal("NoSuchKey", Language.Get("NoSuchKey", "Common"));
            }
            finally
            {
                // Runs even when an assert fails, because the current language outlives this
                // GameRun and other tests expect English texts.
                Language.SwitchLanguage("English");
            }
        }
    }

    [Fact]
    public void LevelGoalsAndThePetsTabTitleReadAsTextsInBothLanguages()
    {
        using (GameRun run = new GameRun())
        {
            try
            {
                UIMainController ui = EnterGarden(run);
                // The goals container is taken once. TasksForLevel is then reopened after the
                // language switch, and its first text is read again from the same container.
                Transform goals = ui.GetWindow<UIMatch3TaskWindow>("TasksForLevel").tasksContainer;
                Tap("UIRoot/GameUI OnStartMatch3ButtonClick");
                Assert.Equal("Collect the red fruits 25", goals.GetComponentInChildren<TMPro.TMP_Text>().text);
                Tap("back");
                Tap("UIRoot/GameUI OnSettingsButtonClick");
                Tap("UIRoot/GameUI/Settings/Russian set_isOn True");
                Tap("back");
                Tap("UIRoot/GameUI OnStartMatch3ButtonClick");
                // The same goal with the same count of 25 now reads in Russian. This shows that
                // goal texts are built from the current language when the window opens.
                Assert.Equal("Соберите красные фрукты 25", goals.GetComponentInChildren<TMPro.TMP_Text>().text);
                Tap("back");
                Tap("UIRoot/GameUI OpenMagicBox");
                Tap("UIRoot/MagicBox OpenPetsTab true");
                Assert.Equal("Кот: кормить раз в 1 ч", GameObject.Find("UIRoot/MagicBox/Pets").GetComponent<UIPetsContainer>().bottomTextElement.text);
            }
            finally
            {
                // English is restored for the same reason as in the language test above.
                Language.SwitchLanguage("English");
            }
        }
    }

    [Fact]
    public void TheGardenHudCountsAndItsButtonsOpenTheirWindows()
    {
        using (GameRun run = new GameRun())
        {
            UIMainController ui = EnterGarden(run);
            var game = ui.GetWindow<UIGameWindow>("GameUI");
            GameController controller = GameController.Instance;
            // Values of a fresh save, in order: 5 hearts, the timer shows Full, 0 coins, 1 star
            // and match-3 level 1.
            Assert.Equal(new[] { "5", "Full", "0", "1", "1" }, new[] { game.heartsCountTextElement.text, game.heartsTimerTextElement.text,
                game.coinsCountTextElement.text, game.starsCounterTextElement.text, game.levelMatch3TextElement.text });

            Tap("UIRoot/GameUI OnHeartsButtonClick");
            Assert.True(ui.GetWindow("LivesPopup").IsWindowVisible());
            Tap("back");
            // Losing one heart (5 to 4) turns the timer text into an mm:ss countdown. The hearts
            // button then opens GetMoreLives instead of LivesPopup.
            controller.TrySubstractHeart();
            controller.AddRewardCoins(250);
            // Two frames let the HUD show the new heart and coin counts before they are read.
            Player.RunFrames(2);
            Assert.Equal("4", game.heartsCountTextElement.text);
            Assert.Matches(new Regex(@"^\d\d:\d\d$"), game.heartsTimerTextElement.text);
            Assert.Equal("250", game.coinsCountTextElement.text);
            Tap("UIRoot/GameUI OnHeartsButtonClick");
            Assert.True(ui.GetWindow("GetMoreLives").IsWindowVisible());
            Tap("back");

            // Parallel arrays: the button at each index must put the window at the same index on
            // top, and back must return GameUI to the top.
            string[] buttons = { "OnCoinsButtonClick", "OnStarsButtonClick", "OnStartMatch3ButtonClick" };
            string[] windows = { "BankPopup", "ReceiveKeys", "TasksForLevel" };
            for (int i = 0; i < buttons.Length; i++)
            {
                Tap("UIRoot/GameUI " + buttons[i]);
                Assert.Same(ui.GetWindow(windows[i]), ui.GetTopWindow());
                Tap("back");
                Assert.Same(game, ui.GetTopWindow());
            }
            Assert.True(game.notificationsPanel.gameObject.activeSelf);

            // Above the playable levels the info popup tells so, and its close brings the row back.
            StorageController.Instance.Progress.Match3Level = ResourceManager.GetGameSettings().playableLevelsLimit + 1;
            Tap("UIRoot/GameUI OnStartMatch3ButtonClick");
            var info = ui.GetWindow<UIGameInfoWindow>("GameInfo");
            Assert.Same(info, ui.GetTopWindow());
            Assert.Equal("New levels are coming soon!", info.textElement.text);
            Assert.False(ui.GetWindow("TasksForLevel").IsWindowVisible());
            Assert.False(game.notificationsPanel.gameObject.activeSelf);
            Tap("back");
            Assert.True(game.notificationsPanel.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SmallWindowsOpenAndTheMatch3BackKeyLeavesTheLevel()
    {
        using (GameRun run = new GameRun())
        {
            UIMainController ui = EnterGarden(run);
            UIBaseWindow wait = ui.GetWindow("WaitBackground");
            wait.OpenWindow();
            Assert.Same(wait, ui.GetTopWindow());
            wait.CloseWindow();
            // A frame passes after CloseWindow before the window stops reporting itself visible.
            Player.RunFrames(1);
            Assert.False(wait.IsWindowVisible());

            var info = ui.GetWindow<UIGameInfoWindow>("GameInfo");
            // Hiding first means the next assert can pass only because ShowTextBox activated the
            // panel and set the text from that key.
            info.HideTextBox();
            info.ShowTextBox("Levels_restriction_popup");
            Assert.True(info.textPanel.gameObject.activeSelf);
            Assert.Equal("New levels are coming soon!", info.textElement.text);
            info.HideTextBox();
            Assert.False(info.textPanel.gameObject.activeSelf);

            // The match-3 start window shows the level and its Play button starts the level.
            var start = ui.GetWindow<UIMatch3StartWindow>("Match3Start");
            start.OpenWindow();
            Assert.Equal("1", start.MatchLevelCountText.text);
            // The Play button's onClick is invoked directly, not through a tap line.
            start.ButtonPlay.onClick.Invoke();
            // Waiting for HUDController as well as the scene name makes sure the match-3 HUD
            // exists before its pause button is locked.
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene" && HUDController.HasInstance));
            Player.RunFrames(30);

            // The back key goes to the match-3 window: ignored while the pause button is locked,
            // else the level is left (a lost heart) for the garden.
            HUDController.DisablePauseButton();
            // Thirty frames with the pause button locked must leave the scene unchanged.
            Tap("back", 30);
            Assert.Equal("Match3Scene", SceneManager.GetActiveScene().name);
            HUDController.EnablePauseButton();
            Tap("back");
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "GardenScene"));
            // Leaving the level takes one heart, so the fresh save's 5 hearts become 4.
            Assert.Equal(4, GameController.Instance.GetHearts());
        }
    }

    [Fact]
    public void TheFpsCounterShowsInDebugModeAndDebugRowsFollowTheirValues()
    {
        // The settings object is fetched before the run, so the finally block resets DebugMode on
        // the same object.
        GeneralSettings settings = ResourceManager.GetGeneralSettings();
        using (GameRun run = new GameRun())
        {
            try
            {
                // DebugMode is set before entering the garden, so the FPS counter is present in
                // GameUI when it is checked.
                settings.DebugMode = true;
                EnterGarden(run);
                // The counter reads "FPS - " followed by a number with exactly two decimals.
                Assert.Matches(new Regex(@"^FPS - \d+\.\d\d$"), GameObject.Find("UIRoot/GameUI/FpsCounter").GetComponent<TMPro.TMP_Text>().text);

                // Moves is logged under the "match3" category and Score without one. Each key gets
                // a row whose Value text is replaced when the key is logged again, here from 12 to
                // 11.
                DebugPanel.Log("Moves", 12, "match3");
                DebugPanel.Log("Score", 300);
                Player.RunFrames(2);
                Transform viewport = GameObject.Find("UIRoot/GameUI/DebugPanel/Viewport").transform;
                Assert.Equal("12", viewport.Find("Moves/Value").GetComponent<UnityEngine.UI.Text>().text);
                DebugPanel.Log("Moves", 11, "match3");
                Player.RunFrames(1);
                Assert.Equal("11", viewport.Find("Moves/Value").GetComponent<UnityEngine.UI.Text>().text);

                // A switched-off category and the ignored default log take their rows away.
                DebugPanel.main.categories["match3"] = false;
                // Switching the category off removes Moves, and ignoring the default log removes
                // Score. Two frames pass before the rows are looked up and found gone.
                DebugPanel.main.ignoreDefLog = true;
                Player.RunFrames(2);
                Assert.Null(viewport.Find("Moves"));
                Assert.Null(viewport.Find("Score"));
            }
            finally
            {
                // DebugMode is turned off even on failure, since the settings object is shared
                // with later runs.
                settings.DebugMode = false;
            }
        }
    }
}
