/*
 * Drives match-3 levels end to end through simulated taps on named slot objects. Helpers start a
 * run at a chosen level, wait until the board is still, and choose swaps by scoring each slot
 * against its right and upper neighbour for how many goal-colour chips the swap would line up. The
 * tests then check winning and losing flows back to the garden, the HUD and intro window, a daily
 * challenge sequence, level boxes, bomb combinations, pools, and the hammer booster. All helpers
 * read static singletons such as SessionAssistant.main and FieldAssistant.main, so they assume the
 * match-3 scene is loaded and playing.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Match3Engine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class Match3Tests
{
    /// <summary>Starts the game and enters the garden with that match-3 level (the first match-3 tutorial keys already seen).</summary>
    private static GameRun Garden(int level)
    {
        var run = new GameRun();
        run.StartGame();
        // The level set here is the one TryStartMatch3 later loads; tests check this through
        // SessionAssistant.main.levelNum.
        StorageController.Instance.Progress.Match3Level = level;
        StorageController.Instance.Progress.ScheduledFUEs.AddRange(new[] { "match3_fue", "match3_fue_v2" });
        return run;
    }

    /// <summary>Then Match3Scene, from the garden's play call, until the board is still.</summary>
    private static GameRun Enter(int level)
    {
        GameRun run = Garden(level);
        SceneLoader.Instance.TryStartMatch3();
        // The wait requires a session that exists, is playing and reports CanIWait, so the first
        // tap never lands on a board that is still filling or animating.
        Assert.True(run.RunUntil(() => SessionAssistant.main != null && SessionAssistant.main.isPlaying && SessionAssistant.main.CanIWait()));
        return run;
    }

    /// <summary>Runs until the board has been still for ten frames.</summary>
    private static bool Settle(GameRun run)
    {
        int still = 0;
        // The assignment inside the lambda carries the count across polls: it grows on each still
        // frame and drops to 0 on any busy one. Ten still frames in a row are needed within the
        // limit of 600.
        return run.RunUntil(() => (still = SessionAssistant.main.CanIWait() ? still + 1 : 0) >= 10, 600);
    }

    private static void Tap(int x, int y)
    {
        // Replays OnMouseDown on the slot object named Slot_x_y under Match3/Field. Two taps on
        // neighbours make a swap, and two taps on one slot set off its power-up.
        Start.Taps.Apply("Match3/Field/Slot_" + x + "_" + y + " OnMouseDown");
    }

    private static Slot At(int x, int y)
    {
        return FieldAssistant.main.GetSlot(x, y);
    }

    private static int Id(int x, int y, Slot a, Slot b)
    {
        Slot s = At(x, y);
        // This reads the board as it would be after swapping a and b: asking for a's position
        // yields b, and the reverse.
        s = s == a ? b : s == b ? a : s;
        Chip c = s != null ? s.GetChip() : null;
        // Only a matchable chip on a slot without a block gives its id. Off-board positions give a
        // null slot and -1, so every run stops at the board edge.
        return c != null && c.IsMatchable() && s.block == null ? c.id : -1;
    }

    /// <summary>Chips of colour that a swap of a and b lines up in threes (-1 if it makes no match).</summary>
    private static int Score(Slot a, Slot b, int colour)
    {
        int score = -1;
        foreach (Slot s in new[] { a, b })
        {
            int id = Id(s.x, s.y, a, b);
            // With d = 0 the walk steps along y (k·(1−d) = k) and with d = 1 along x. The id >= 0
            // check skips slots whose swapped-in chip cannot match.
            for (int d = 0; d < 2 && id >= 0; d++)
            {
                int n = 1;
                for (int k = 1; Id(s.x + k * d, s.y + k * (1 - d), a, b) == id; k++) n++;
                for (int k = 1; Id(s.x - k * d, s.y - k * (1 - d), a, b) == id; k++) n++;
                // A run of 3 or more turns -1 into at least 0, then adds n only for the goal
                // colour. For example, a vertical 3 of the goal colour at a and a horizontal 4 of
                // another colour at b give 0+3, then 3+0 = 3. Any match therefore outranks no
                // match.
                score = n >= 3 ? Mathf.Max(score, 0) + (id == colour ? n : 0) : score;
            }
        }
        return score;
    }

    private static bool Swappable(Slot s)
    {
        // A swap needs chips on both slots, with neither chip swap-locked nor its slot locked.
        return s != null && s.GetChip() != null && !s.GetChip().lockSwap && !s.IsLocked();
    }

    /// <summary>Plays the level by taps, swapping for the most chips of the goal colour, till it ends.</summary>
    private static void PlayOut(GameRun run, int colour, int turns = 60)
    {
        // Each turn first waits until the session is gone, has stopped playing, or has a still
        // board. The loop ends on the first two cases or after the given number of turns.
        for (int turn = 0; turn < turns && run.RunUntil(() => SessionAssistant.main == null || !SessionAssistant.main.isPlaying || SessionAssistant.main.CanIWait(), 600)
            && SessionAssistant.main != null && SessionAssistant.main.isPlaying; turn++)
        {
            Slot[] best = null;
            int top = -1;
            foreach (Slot s in FieldAssistant.main.allSlots)
            {
                Chip c = s.GetChip();
                // A power-up is taken as a double tap on its own slot only while no scoring swap
                // has been found (top < 0). The first swap scoring 0 or more replaces it.
                if (c != null && c.powerup != Chip.PowerupType.None && top < 0)
                {
                    best = new[] { s, s };
                }
                // Trying only the right and upper neighbours scores each adjacent pair once. Edge
                // slots have null neighbours, which Swappable rejects.
                foreach (Slot n in new[] { s[Side.Right], s[Side.Top] })
                {
                    int score = Swappable(s) && Swappable(n) ? Score(s, n, colour) : -1;
                    if (score > top)
                    {
                        top = score;
                        best = new[] { s, n };
                    }
                }
            }
            Tap(best[0].x, best[0].y);
            Tap(best[1].x, best[1].y);
            // The pause lets the swap start before the next turn's wait, so that wait does not
            // pass on the board's state from before the swap.
            Player.RunFrames(15);
        }
    }

    [Fact]
    public void WinningALevelByTapsRaisesTheSavedLevelAndReturnsToTheGardenWhereTheNextOneOpensTheHammer()
    {
        using (var run = Enter(5))
        {
            Chip left = At(0, 0).GetChip();
            Tap(0, 0);
            Tap(1, 0);
            Player.RunFrames(30);
            // Swapping (0,0) and (1,0) on this board makes no match, so the chip must come back to
            // (0,0) and the 20 moves stay unspent.
            Assert.Equal(20, SessionAssistant.logic.movesLeft);
            Assert.Same(left, At(0, 0).GetChip());

            PlayOut(run, 0);
            // Playing toward colour 0 wins the level here, which shows the happy side of the Alice
            // window.
            Assert.True(UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice").HappyAliceTrans.isElementShown);

            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "GardenScene"));
            Assert.Equal(6, GameController.Instance.GetMatch3Level());
            // The next level, 6, must be both in memory and in the local save. The third check
            // expects 3 hammers after the win.
            Assert.Equal(6, GlobalStorageController.Instance.LocalStorage.GetLocalSaves()["Progress"]["Match3Level"].AsInt);
            Assert.Equal(3, GameController.Instance.GetBoosterCount(BoosterType.Hammer));

            SceneLoader.Instance.TryStartMatch3();
            Assert.True(run.RunUntil(() => SessionAssistant.main != null && SessionAssistant.main.isPlaying));
            Assert.Equal(6, SessionAssistant.main.levelNum);
            var unlocked = UIMainController.Instance.GetWindow<UIBoosterUnlockedWindow>("BoosterUnlocked");
            // Entering level 6 opens the BoosterUnlocked window showing the hammer. Continuing
            // clears the unlock_booster_hammer tutorial key.
            Assert.True(unlocked.IsWindowOpen());
            Assert.Equal("Hammer", unlocked.BoosterContainer.GetChild(0).name.Replace("(Clone)", ""));
            unlocked.OnContinueButtonClick();
            Assert.False(GameController.Instance.FUE.IsFUEScheduled("unlock_booster_hammer"));
        }
    }

    [Fact]
    public void HudShowsTheLevelMovesAndGoalsAfterTheIntroPanelAndCountsASwap()
    {
        using (var run = Enter(2))
        {
            UILevelProgressPanel panel = HUDController.Instance.ProgressPanel;
            var intro = UIMainController.Instance.GetWindow<UITaskPanelWindow>("TaskPanel");
            Assert.True(intro.IsWindowOpen());
            Assert.Equal(2, intro.tasksContainer.childCount);
            // The HUD progress panel stays hidden while the level 2 intro window, listing two
            // tasks, is open. It appears once the intro is no longer visible.
            Assert.False(HUDController.Instance.ProgressPanelTrans.isElementShown);
            Assert.True(run.RunUntil(() => !intro.IsWindowVisible(), 400));
            Assert.True(HUDController.Instance.ProgressPanelTrans.isElementShown);
            Assert.True(FieldCamera.Instance.IsFieldShown);
            Assert.Equal("2", panel.LevelNumLabel.text);
            Assert.Equal("25", panel.MovesCountLabel.text);
            // Goal slots are looked up by target id: id 11 needs 1 and id 1 needs 50. These fit
            // PlayOut aiming at colour 1 below.
            Assert.Equal("1", panel.GetSlot(11).countText.text);
            Assert.Equal("50", panel.GetSlot(1).countText.text);
            Assert.Equal(GameController.Instance.GetHearts().ToString(), HUDController.Instance.heartsCountTextElement.text);

            Start.Taps.Apply("UIRoot/Match3UI/SettingsPanel OnPauseValueChanged True");
            // Pausing through the settings panel stops play. The next tap resumes it, so PlayOut's
            // loop does not end at once.
            Assert.False(SessionAssistant.main.isPlaying);
            Start.Taps.Apply("UIRoot/Match3UI/SettingsPanel OnPauseValueChanged False");
            PlayOut(run, 1, 1);
            // One played turn spends one of the 25 moves.
            Assert.Equal("24", panel.MovesCountLabel.text);

            // A move whose matches chain shows the chain popup.
            PlayOut(run, 1, 1);
            Assert.True(run.RunUntil(() => SessionAssistant.main.CanIWait(), 300));
            var chain = UIMainController.Instance.windowsRoot.GetComponentInChildren<UIExplosionChainPopupTween>();
            Assert.Equal("Boom x3", chain.GetComponentInChildren<TMPro.TMP_Text>().text);
            Player.RunFrames(60);
            // A destroyed Unity object compares equal to null through Unity's overloaded ==, so
            // this passes once the popup removed itself within the 60 frames.
            Assert.True(chain == null);
        }
    }

    [Fact]
    public void AChallengeRunLoadsEachLevelWithItsBalanceAndGoalsThroughItsTasksWindow()
    {
        using (var run = Garden(1))
        {
            DailyChallengeSystem challenges = GameController.Instance.DailyChallenges;
            // The challenge list fills in after start, so the test waits until dc_normal is
            // offered before opening its progress popup.
            Assert.True(run.RunUntil(() => challenges.GetAvailableDailyChallenges().ContainsKey("dc_normal")));
            var popup = UIMainController.Instance.GetWindow<UIChallengesProgressPopup>("ChallengeProgressPopup");
            popup.DailyChallenge = challenges.GetDailyChallenges()["dc_normal"];
            popup.OpenWindow();
            Start.Taps.Apply("UIRoot/ChallengeProgressPopup OnPlayButtonClick");
            var tasks = (UISeqLevelTasksWindow)null;
            Assert.True(run.RunUntil(() => (tasks = UIMainController.Instance.GetWindow<UISeqLevelTasksWindow>("SeqLevelTasks")) != null && tasks.IsWindowOpen()));
            // The sequence holds three levels. The tasks window and the HUD level label both read
            // 1/3 for the first.
            Assert.Equal("1/3", tasks.sequenceText.text);
            Assert.Equal(1, tasks.tasksContainer.childCount);
            Start.Taps.Apply("UIRoot/SeqLevelTasks OnPlayButtonClick");
            Assert.Equal(1, SessionAssistant.main.levelNum);
            Assert.Equal("1/3", HUDController.Instance.ProgressPanel.LevelNumLabel.text);

            Assert.True(LevelLoadController.LoadNextLevelFromSequence());
            Assert.True(LevelLoadController.LoadNextLevelFromSequence());
            Assert.Equal("3/3", tasks.sequenceText.text);
            Assert.Equal(3, LevelLoadController.LoadedLevelNum);
            // Two advances reach the third level, whose balance sets a 90 time limit. Starting it
            // makes the logic time-limited with 7 ground pieces and targets of ids 2 and 12.
            Assert.Equal(90, LevelLoadController.currLevelBalance.timeLimit);
            Start.Taps.Apply("UIRoot/SeqLevelTasks OnPlayButtonClick");
            Assert.True(SessionAssistant.logic.timeLimited);
            Assert.Equal(7, FieldAssistant.main.GetCachedItems(typeof(Ground)).Count);
            Assert.Equal(new[] { 2, 12 }, ((CollectLevelLogic)SessionAssistant.logic).AllTargets.ConvertAll(t => t.id).ToArray());
            Assert.True(LevelLoadController.IsSequenceComplete());
            // Once the third level is loaded the sequence counts as complete, so a further advance
            // is refused. Restarting goes back to level 1.
            Assert.False(LevelLoadController.LoadNextLevelFromSequence());
            Assert.True(LevelLoadController.RestartLevelSequence());
            Assert.Equal(1, LevelLoadController.LoadedLevelNum);

            LevelLoadController.LoadLevel(10);
            // Loading a level directly by number leaves the session not playing.
            Assert.False(SessionAssistant.main.isPlaying);
        }
    }

    [Fact]
    public void LosingTheLastMoveCostsAHeartKeepsTheLevelAndReturnsToTheGarden()
    {
        using (var run = Enter(6))
        {
            int hearts = GameController.Instance.GetHearts();
            // With one move left, the single turn below spends it without winning. The level ends
            // as a loss.
            SessionAssistant.logic.movesLeft = 1;
            PlayOut(run, 0, 1);
            Assert.True(run.RunUntil(() => !SessionAssistant.main.isPlaying, 600));
            Assert.True(UIMainController.Instance.GetWindow<UIMatch3AliceWindow>("Match3Alice").SadAliceTrans.isElementShown);
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "GardenScene"));
            Assert.Equal(hearts - 1, GameController.Instance.GetHearts());
            Assert.Equal(6, GameController.Instance.GetMatch3Level());
            // A loss costs one heart, keeps the saved level at 6 and leaves no started level
            // recorded.
            Assert.False(GameController.Instance.IsMatch3LevelWasStarted());
        }
    }

    [Fact]
    public void LevelBoxesReleaseAFireworkAndAFreeMovesCapWhoseBreakGivesMoves()
    {
        using (var run = Enter(5))
        {
            // On level 5 this swap breaks a level box that releases a firework and a cap.
            Tap(4, 1);
            Tap(4, 2);
            Assert.True(run.RunUntil(() => FieldAssistant.main.HasCachedItems(typeof(Cap)), 100));
            Assert.True(FieldAssistant.main.HasCachedItems(typeof(Firework)));
            Assert.True(Settle(run));
            // The cascade may already have broken the cap. If not, a bomb placed on a neighbour
            // slot without a block and double-tapped breaks it.
            if (FieldAssistant.main.HasCachedItems(typeof(Cap)))
            {
                Slot cap = ((Cap)FieldAssistant.main.GetCachedItems(typeof(Cap))[0]).GetChip().parentSlot.slot;
                Slot bomb = new[] { cap[Side.Left], cap[Side.Right], cap[Side.Top] }.First(s => s != null && s.block == null);
                FieldAssistant.main.AddPowerup(bomb.x, bomb.y, 0);
                Tap(bomb.x, bomb.y);
                Tap(bomb.x, bomb.y);
                Assert.True(Settle(run));
            }
            Assert.False(FieldAssistant.main.HasCachedItems(typeof(Cap)));
            // Breaking the cap adds 3 moves. From 20, after 2 moves the expected count is 20 − 2 +
            // 3 = 21.
            Assert.Equal(20 - SessionAssistant.MovesCount + 3, SessionAssistant.logic.movesLeft);
        }
    }

    [Fact]
    public void LineBombHitsItsOwnSlotOnceAndGoesOffBesideABomb()
    {
        using (var run = Enter(5))
        {
            FieldAssistant.main.AddCrossBomb(At(3, 5));
            Tap(3, 5);
            Tap(3, 5);
            SessionAssistant.main.animate++;
            Player.RunFrames(60);
            // The cross bomb's own slot loses exactly one jelly level, so the blast hits it once
            // although it lies on both its row and its column.
            Assert.Equal(1, At(3, 5).jelly.level);
            // Slots in column 3 and row 5 that hold no chip are counted; the test expects 13 after
            // the blast.
            Assert.Equal(13, FieldAssistant.main.allSlots.FindAll(s => s.GetChip() == null && (s.x == 3 || s.y == 5)).Count);
        }
        using (var run = Enter(1))
        {
            FieldAssistant.main.AddCrossBomb(At(3, 6));
            FieldAssistant.main.AddPowerup(4, 6, 1);
            Tap(3, 6);
            Tap(4, 6);
            Assert.True(run.RunUntil(() => SessionAssistant.MovesCount == 1, 100));
            SessionAssistant.main.animate++;
            Player.RunFrames(60);
            // Swapping the cross bomb with the bomb at (4,6) moves the cross to (4,6). Column 4
            // and row 6 must then be emptied.
            Assert.Equal(13, FieldAssistant.main.allSlots.FindAll(s => s.GetChip() == null && (s.x == 4 || s.y == 6)).Count);
            // (3,4) lies on neither line, so it has to be emptied by the bomb's part of the
            // combined blast.
            Assert.Null(At(3, 4).GetChip());
        }
    }

    [Theory]
    [InlineData(1, 2)]
    [InlineData(2, 1)]
    [InlineData(1, 1)]
    public void TwoBombsMixedBlastWhatTheBlastMapSaysInEitherOrder(int radiusA, int radiusB)
    {
        using (var run = Enter(1))
        {
            Chip a = FieldAssistant.main.AddPowerup(3, 2, radiusA);
            Chip b = FieldAssistant.main.AddPowerup(3, 3, radiusB);
            int[,] map = BoostManager.GetExplosionMapForBomb(a.GetComponent<Bomb>(), b.GetComponent<Bomb>());
            var expected = new HashSet<Slot> { At(3, 2), At(3, 3) };
            for (int i = 0; i < map.GetLength(0); i++)
            {
                // Map offsets are taken from a's slot at (3,2), and off-board offsets give null,
                // which is then removed. With both radius orders tested, the combined map must not
                // depend on which bomb is a.
                expected.Add(At(3 + map[i, 0], 2 + map[i, 1]));
            }
            expected.Remove(null);

            int[,] own = BoostManager.GetExplosionMapForBomb(a.GetComponent<Bomb>());
            // Tapping the first bomb highlights its own blast on the board. Lit counts its map
            // entries that fall on slots, which must equal the slots tinted away from white.
            int lit = Enumerable.Range(0, own.GetLength(0)).Count(i => At(3 + own[i, 0], 2 + own[i, 1]) != null);
            Tap(3, 2);
            Assert.Equal(lit, FieldAssistant.main.allSlots.Count(s => s.GetComponent<SpriteRenderer>().color != Color.white));
            Tap(3, 3);
            Assert.True(run.RunUntil(() => SessionAssistant.MovesCount == 1, 100));
            SessionAssistant.main.animate++;
            Player.RunFrames(60);

            // After the combined blast the empty slots must be exactly the expected set, with none
            // missing and none extra.
            Assert.Equal(expected, new HashSet<Slot>(FieldAssistant.main.allSlots.FindAll(s => s.GetChip() == null)));
        }
    }

    [Fact]
    public void PoolsHandBackTheirPiecesAndTheCatalogueMakesPrefabsByName()
    {
        using (var run = Enter(1))
        {
            Berry berry = Match3Engine.PoolManager.Instance.Berry_Pools[4].GetObject();
            Assert.Equal(4, berry.GetChip().id);
            berry.Despawn();
            // A despawned berry goes back to its pool, and the next GetObject from the same pool
            // returns that same object.
            Assert.Same(berry, Match3Engine.PoolManager.Instance.Berry_Pools[4].GetObject());

            Stone stone = ContentAssistant.main.GetItem<Stone>("Stone", new Vector3(1, 2, 0));
            Assert.Equal(new Vector3(1, 2, 0), stone.transform.position);
            Assert.Equal("Slot_3_4", At(3, 4).name);
            Assert.NotNull(At(3, 4).GetComponent<SlotForChip>());

            Player.RunFrames(1);
            var scaler = Object.FindObjectOfType<BackgroundScaler>();
            // The background scale is 0.2 × the camera's orthographic size, with 5 as the lowest
            // size used. Size 4 gives 1 and size 10 gives 2.
            Assert.Equal(Vector3.one * Mathf.Max(5f, FieldCamera.Instance.camera.orthographicSize) * 0.2f, scaler.transform.localScale);
        }
    }

    [Fact]
    public void HammerButtonBuysThreeForCoinsThenSelectsTheHammerAndLocksSwaps()
    {
        using (var run = Enter(6))
        {
            GameController game = GameController.Instance;
            // The 200 added coins cover the 90-coin price shown in the buy window, so the purchase
            // goes through whatever the starting balance.
            game.AddRewardCoins(200);
            int coins = game.GetCoins();
            Start.Taps.Apply("UIRoot/Match3UI/BoosterPanel/HammerButton OnButtonClickAction");
            var buy = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
            Assert.True(buy.IsWindowOpen());
            Assert.Equal("90", buy.CoinsCount.text);
            Start.Taps.Apply("UIRoot/BuyBooster ButtonBuyAction");
            Assert.Equal(3, game.GetBoosterCount(BoosterType.Hammer));
            Assert.Equal(coins - 90, game.GetCoins());
            Assert.Equal("3", HUDController.Instance.hammerButton.counterIcon.GetComponentInChildren<TMPro.TMP_Text>().text);

            Start.Taps.Apply("UIRoot/Match3UI/BoosterPanel/HammerButton OnButtonClickAction");
            // With no hammers left to buy, the second click selects the hammer, disables the pause
            // button and shows the black carpet.
            Assert.True(game.IsBoosterSelected(BoosterType.Hammer));
            Assert.False(HUDController.Instance.PauseButton.interactable);
            Assert.True(HUDController.Instance.BlackCarpet.gameObject.activeSelf);
            Chip chip = At(2, 2).GetChip();
            Tap(2, 2);
            Tap(3, 2);
            // While the hammer is selected a tap pair is not a swap, so the chip at (2,2) stays in
            // place.
            Assert.Same(chip, At(2, 2).GetChip());
            Start.Taps.Apply("UIRoot/Match3UI/BoosterPanel/HammerButton OnButtonClickAction");
            Assert.False(game.IsBoosterSelected(BoosterType.Hammer));
            Assert.True(HUDController.Instance.PauseButton.interactable);
            Assert.False(HUDController.Instance.BlackCarpet.gameObject.activeSelf);
        }
    }

    [Fact]
    public void HammerSmashesTheTappedPieceAndSpendsOneButRefusesAJamJar()
    {
        using (var run = Enter(6))
        {
            GameController game = GameController.Instance;
            game.AddBooster(BoosterType.Hammer, 2);
            SessionAssistant.main.animate++;
            FieldAssistant.main.AddPooled(At(3, 6), Match3Engine.PoolManager.Instance.Juice_Pool);
            Start.Taps.Apply("UIRoot/Match3UI/BoosterPanel/HammerButton OnButtonClickAction");
            Tap(3, 6);
            Player.RunFrames(60);
            // Tapping the jam jar with the hammer spends nothing and leaves the hammer selected.
            Assert.Equal(2, game.GetBoosterCount(BoosterType.Hammer));
            Assert.True(game.IsBoosterSelected(BoosterType.Hammer));

            Tap(6, 1);
            Assert.True(run.RunUntil(() => !game.IsBoosterSelected(BoosterType.Hammer), 100));
            // A tap on a plain chip smashes it, spends one hammer, updates the counter and
            // deselects the hammer.
            Assert.Null(At(6, 1).GetChip());
            Assert.Equal(1, game.GetBoosterCount(BoosterType.Hammer));
            Assert.Equal("1", HUDController.Instance.hammerButton.counterIcon.GetComponentInChildren<TMPro.TMP_Text>().text);

            Chip rainbow = FieldAssistant.main.AddRainbow(At(2, 6));
            Start.Taps.Apply("UIRoot/Match3UI/BoosterPanel/HammerButton OnButtonClickAction");
            Player.RunFrames(30);
            Tap(2, 6);
            Assert.True(run.RunUntil(() => !game.IsBoosterSelected(BoosterType.Hammer), 100));
            // A rainbow chip is marked for destruction by the hammer and uses the last one.
            Assert.True(rainbow.destroing);
            Assert.Equal(0, game.GetBoosterCount(BoosterType.Hammer));
        }
    }
}
