using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Match3Engine;
using UnityEngine;
using SimpleJSON;
using Xunit;

public class Match3TutorialTests
{
    /// <summary>Each tutorial level in the order the keys chain (8 is a time level), with the level whose key it schedules (0: none).</summary>
    private static readonly (int level, int next)[] Chain =
    {
        (1, 2), (2, 3), (3, 4), (4, 5), (5, 7), (7, 9), (8, 0), (9, 11), (11, 18), (18, 26), (26, 29), (29, 31), (31, 41), (41, 51),
        (51, 71), (71, 81), (81, 101), (95, 101), (101, 161), (161, 190), (190, 221), (221, 237), (237, 285), (285, 508), (508, 0), (557, 0)
    };

    private static string Key(int level)
    {
        return level == 8 ? SessionAssistant.TIME_LEVEL_FUE_SHOWN : "match3_fue_level" + level;
    }

    private static bool Saved(string key)
    {
        JSONNode fues = GlobalStorageController.Instance.LocalStorage.GetLocalSaves()["ScheduledFUEs"];
        return Enumerable.Range(0, fues.Count).Any(i => fues[i]["name"].Value == key);
    }

    private static void Tap(Slot s)
    {
        Start.Taps.Apply("Match3/Field/Slot_" + s.x + "_" + s.y + " OnMouseDown");
    }

    private static bool On(Slot s)
    {
        return s.GetComponent<Collider2D>().enabled;
    }

    private static int Id(Slot s, Slot a, Slot b)
    {
        s = s == a ? b : s == b ? a : s;
        Chip c = s != null ? s.GetChip() : null;
        return c != null && c.IsMatchable() && (s.block == null || s.block.HoldsChip) ? c.id : -1;
    }

    /// <summary>How many chips of colour a swap of a and b lines up (0 for other colours, -1 for no match).</summary>
    private static int Score(Slot a, Slot b, int colour)
    {
        int score = -1;
        foreach (Slot s in new[] { a, b })
        {
            int id = Id(s, a, b);
            foreach (Side[] line in new[] { new[] { Side.Left, Side.Right }, new[] { Side.Bottom, Side.Top } })
            {
                int n = 1;
                foreach (Side side in line)
                {
                    for (Slot t = s[side]; t != null && id >= 0 && Id(t, a, b) == id; t = t[side]) n++;
                }
                score = n >= 3 ? Mathf.Max(score, 0) + (id == colour ? n : 0) : score;
            }
        }
        return score;
    }

    /// <summary>The move the player would make: among the slots that take taps, a power-up tapped twice where only it is
    /// shown, a swap of the shown pair, or (free play) the plain swap that lines up most of the goal colour.</summary>
    private static Slot[] Move(List<Slot> on, bool free)
    {
        if (on.Count == 1)
        {
            return new[] { on[0], on[0] };
        }
        Slot[] best = null;
        int top = -1;
        int colour = ((CollectLevelLogic)SessionAssistant.logic).AllTargets[0].id;
        foreach (Slot s in on)
        {
            foreach (Slot n in new[] { s[Side.Right], s[Side.Top] })
            {
                if (n == null || !On(n) || s.GetChip() == null || n.GetChip() == null || s.IsLocked() || n.IsLocked() || s.GetChip().lockSwap || n.GetChip().lockSwap)
                {
                    continue;
                }
                bool power = s.GetChip().powerup != Chip.PowerupType.None || n.GetChip().powerup != Chip.PowerupType.None;
                int score = power ? (free ? -1 : 0) : Score(s, n, colour);
                if (score > top)
                {
                    top = score;
                    best = new[] { s, n };
                }
            }
        }
        if (best == null && free)
        {
            // No plain match: a power-up is set off by a double tap.
            Slot power = on.Find(s => s.GetChip() != null && s.GetChip().powerup != Chip.PowerupType.None && !s.IsLocked());
            best = power != null ? new[] { power, power } : null;
        }
        return best;
    }

    /// <summary>Plays the level's tutorial by taps (clicking each mask as it shows, or, for a player who reads, leaving it until it
    /// goes) until its key is cleared and input is back.</summary>
    private static void Play(int level, bool read = false)
    {
        bool outside = false;
        int still = 0;
        bool done = false;
        for (int frame = 0; frame < 5000 && !done; frame++)
        {
            Player.RunFrames(1);
            Assert.True(FieldAssistant.main != null, "level " + level + " was left before its tutorial ended");
            foreach (UIImageMaskController mask in read ? new UIImageMaskController[0] : Object.FindObjectsOfType<UIImageMaskController>())
            {
                mask.OnPointerClick(null);
            }
            foreach (UIMatch3FUEWindow popup in Object.FindObjectsOfType<UIMatch3FUEWindow>())
            {
                Assert.DoesNotContain("_", popup.textElement.text);
            }
            SessionAssistant session = SessionAssistant.main;
            List<Slot> all = FieldAssistant.main.allSlots;
            List<Slot> on = all.FindAll(On);
            done = GameController.Instance.FUE.IsFUEScheduled(Key(level)) == (level == 8) && session.showHint && on.Count == all.Count
                && Object.FindObjectsOfType<UIImageMaskController>().Length == 0;
            still = session.isPlaying && session.CanIWait() && FieldCamera.Instance.IsFieldShown ? still + 1 : 0;
            if (done || still < 30 || on.Count == 0)
            {
                continue;
            }
            Slot[] move = Move(on, on.Count == all.Count);
            if (move == null)
            {
                continue;
            }
            if (!outside && on.Count < all.Count)
            {
                // A tap outside the guided slots does nothing.
                Slot off = all.First(s => !On(s) && s.GetChip() != null && s[Side.Right] != null && !On(s[Side.Right]));
                Chip chip = off.GetChip();
                int moves = SessionAssistant.MovesCount;
                Tap(off);
                Tap(off[Side.Right]);
                Player.RunFrames(20);
                Assert.Equal(moves, SessionAssistant.MovesCount);
                Assert.Same(chip, off.GetChip());
                outside = true;
            }
            Tap(move[0]);
            Tap(move[1]);
            still = 0;
        }
        Assert.True(done, "tutorial of level " + level);
    }

    /// <summary>Step assets an earlier run loaded still point at the prefabs its reset destroyed.</summary>
    private static void ForgetStepAssets()
    {
        ((System.Collections.IDictionary)typeof(Resources).GetField("_cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    [Fact]
    public void EachTutorialRunsOnItsLevelByTapsThenClearsItsKeySchedulesTheNextAndSaves()
    {
        ForgetStepAssets();
        using (var run = new GameRun())
        {
            var errors = new List<string>();
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text + stack); };
            run.StartGame();
            FUEController fue = GameController.Instance.FUE;
            foreach ((int level, int next) in Chain)
            {
                Assert.True(run.RunUntil(GameRun.GardenReady));
                StorageController.Instance.Progress.Match3Level = level;
                GameController.Instance.RefillHearts();
                if (level == 95 || level == 557)
                {
                    // No tutorial schedules these two (81 and 95 both schedule 101, 508 none): they start on a save
                    // that lacks the v2 key, whose first tutorial schedules the level's own.
                    fue.ClearScheduledFUE("match3_fue_v2");
                }
                SceneLoader.Instance.TryStartMatch3();
                Assert.True(run.RunUntil(() => SessionAssistant.main != null && SessionAssistant.main.isPlaying));
                Assert.Equal(level, SessionAssistant.main.levelNum);
                Play(level);
                if (next > 0)
                {
                    Assert.True(fue.IsFUEScheduled(Key(next)));
                }
                System.Func<bool> saved = () => level == 8 ? Saved(Key(level)) : !Saved(Key(level)) && (next == 0 || Saved(Key(next)));
                // Levels 2, 29 and 31 save with SaveAll(), which waits until the player is out of the match-3 scene.
                Assert.True(saved() == (level != 2 && level != 29 && level != 31), "save of level " + level);
                Start.Taps.Apply("UIRoot/Match3UI/SettingsPanel OnButtonCloseMatch3Click");
                Assert.True(run.RunUntil(GameRun.GardenReady));
                Assert.True(saved(), "save of level " + level);
            }
            Assert.Empty(errors);
        }
    }

    /// <summary>A new player enters that level (the first session schedules its tutorial; a seed other than 0 sets the board's
    /// random sequence) and the board is still.</summary>
    private static GameRun Enter(int level, int seed = 0)
    {
        ForgetStepAssets();
        var run = new GameRun();
        run.StartGame();
        Assert.True(run.RunUntil(GameRun.GardenReady));
        StorageController.Instance.Progress.Match3Level = level;
        if (seed != 0)
        {
            Random.InitState(seed);
        }
        SceneLoader.Instance.TryStartMatch3();
        Assert.True(run.RunUntil(() => SessionAssistant.main != null && SessionAssistant.main.isPlaying && FieldCamera.Instance.IsFieldShown && SessionAssistant.main.CanIWait()));
        return run;
    }

    private static Slot At(int x, int y)
    {
        return FieldAssistant.main.GetSlot(x, y);
    }

    /// <summary>Runs until the tutorial shows its mask, or the board has been still with every slot taking taps for ten frames.</summary>
    private static UIImageMaskController Outcome(GameRun run)
    {
        int free = 0;
        run.RunUntil(() => Object.FindObjectOfType<UIImageMaskController>() != null
            || (free = SessionAssistant.main.CanIWait() && FieldAssistant.main.allSlots.TrueForAll(On) ? free + 1 : 0) >= 10, 600);
        Assert.True(free >= 10 || Object.FindObjectOfType<UIImageMaskController>() != null, "the tutorial is stuck");
        return Object.FindObjectOfType<UIImageMaskController>();
    }

    /// <summary>Under these seeds the guided moves' cascades met the level's former goals (level 1: 10 fruits of colour 0 with its one
    /// swap; level 2: the gnome and 15 fruits of colour 1 by its third swap; level 3: 20 fruits of colour 2 and the 7 jewels), and the
    /// level was won and left before the tutorial's last message scheduled the next level's tutorial.</summary>
    [Theory]
    [InlineData(1, 221733)]
    [InlineData(2, 316762)]
    [InlineData(3, 8679227)]
    public void TutorialGoesOnToItsLastMessageAndSchedulesTheNextWhenItsGuidedMovesCascade(int level, int seed)
    {
        using (var run = Enter(level, seed))
        {
            Play(level, read: true);
            Assert.True(GameController.Instance.FUE.IsFUEScheduled(Key(level + 1)));
        }
    }

    [Fact]
    public void Level101TutorialLooksAgainForACrackedStoneThatTheSameCascadeBroke()
    {
        using (var run = Enter(101))
        {
            // A bomb's blast cracks the stone at (1,1) and sets off a second bomb whose blast breaks it.
            FieldAssistant.main.AddPowerup(0, 1, 1);
            FieldAssistant.main.AddPowerup(1, 2, 0);
            Tap(At(0, 1));
            Tap(At(0, 1));
            Assert.True(run.RunUntil(() => !On(At(1, 1)), 30));
            Assert.True(run.RunUntil(() => At(1, 1).block == null, 60));
            UIImageMaskController mask = Outcome(run);
            if (mask != null)
            {
                Slot lit = FieldAssistant.main.allSlots.Find(s => (Vector2)FieldCamera.Instance.camera.WorldToScreenPoint(s.transform.position) == mask.position);
                Assert.True(lit.block is Stone && lit.block.level == 1);
            }
        }
    }

    [Fact]
    public void Level29TutorialLooksAgainForARainbowPairWhenABlastTakesOneBeforeTheBoardSettles()
    {
        using (var run = Enter(29))
        {
            FieldAssistant.main.AddPowerup(0, 0, 1);
            Tap(At(0, 0));
            Tap(At(0, 0));
            // The pair shows while the blast is still on its way to (2,0).
            Chip hit = FieldAssistant.main.AddRainbow(At(2, 0));
            FieldAssistant.main.AddRainbow(At(3, 0));
            Assert.True(run.RunUntil(() => !On(At(3, 0)), 5));
            Assert.True(run.RunUntil(() => hit.destroing, 30));
            if (Outcome(run) != null)
            {
                List<Slot> pair = FieldAssistant.main.allSlots.FindAll(On);
                Assert.Equal(2, pair.Count);
                Assert.True(pair.TrueForAll(s => s.GetChip().powerup == Chip.PowerupType.Rainbow));
                Assert.Equal(1, Mathf.Abs(pair[0].x - pair[1].x) + Mathf.Abs(pair[0].y - pair[1].y));
            }
        }
    }

    [Fact]
    public void Level4PumpkinGuideLooksAgainForThePumpkinWhenItIsSetOffBeforeTheBoardSettles()
    {
        using (var run = Enter(4))
        {
            // The level's guides play through; the pumpkin guide still waits for a pumpkin.
            Play(4);
            // A pumpkin appears and is set off at once; its guide sees it while the blast runs.
            FieldAssistant.main.AddPowerup(2, 2, 2);
            Tap(At(2, 2));
            Tap(At(2, 2));
            Assert.Null(Outcome(run));
        }
    }
}
