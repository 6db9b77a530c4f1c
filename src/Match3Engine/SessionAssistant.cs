/*
 * Runs a level once its board is built. StartSession sets up the level logic (goals, moves or
 * time), marks the level started in the save, announces a hammer the last level unlocked, starts
 * the level's tutorial and the board loop. The
 * player's swaps are checked (a swap that makes no match and moves no power-up is swapped back);
 * a valid one counts a move. The board loop lets chips fall and generators refill, carries jam off
 * the exit slots, resolves matches (a line of four, five, or a cross makes a bomb in place), frees
 * gnomes, ends each move (energy rainbow, lizards, moles, rollers), reshuffles a board without a
 * move and, when the board is still, reports a won level (goals reached) or a lost one (no moves or
 * time left) to GameController and returns to the garden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Match3Engine
{
    public class SessionAssistant : MonoBehaviour
    {
        public const int STARS_REWARD = 1;
        public const string TIME_LEVEL_FUE_SHOWN = "match3_fue_timelevel_shown";

        public static SessionAssistant main;
        public static LevelLogic logic;
        /// <summary>Counts board events (moves, boosters, cascades); a bomb made in the current event is not set off by it.</summary>
        public static int EventCount;
        /// <summary>Moves the player made in this level.</summary>
        public static int MovesCount;

        /// <summary>
        /// Lists are created on first request and shared by every caller of the same type.
        /// StartSession clears them all.
        /// </summary>
        private static readonly Dictionary<Type, List<Slot>> _selectedSlots = new Dictionary<Type, List<Slot>>();

        /// <summary>Raised while something animates; the board holds still.</summary>
        public int animate;
        /// <summary>Raised while something is being matched or explained; the board holds still.</summary>
        public int matching;
        /// <summary>
        /// hintDelay is the number of seconds the board must stay still before a hint plays.
        /// </summary>
        public bool showHint = true;
        public float hintDelay = 5f;
        /// <summary>
        /// fallStep is the pause between gravity steps. swapDuration is the wait after each
        /// placement of a swap. endDelay is how long the end of a level is shown before the result
        /// is reported.
        /// </summary>
        public float fallStep = 0.05f;
        public float swapDuration = 0.2f;
        public float endDelay = 2f;

        [NonSerialized]
        public bool isPlaying;

        public int levelNum { get; private set; }

        /// <summary>
        /// _started is true only when StartSession found a board. It feeds isPlaying together with
        /// _paused and _ending.
        /// </summary>
        private bool _started;
        private bool _paused;
        private bool _ending;
        private bool _falling;
        /// <summary>
        /// _turnPending is set by CountMove and consumed once by the board loop when no match
        /// remains, which runs EndTurn exactly once per move.
        /// </summary>
        private bool _turnPending;
        private bool _shuffling;
        /// <summary>
        /// _chain counts match rounds since the last move. It drives the chain popup in EndTurn.
        /// </summary>
        private int _chain;
        private float _idleSince;
        private bool _hintShown;
        /// <summary>
        /// _swapA and _swapB are the slots of the last valid swap. They decide where a match bomb
        /// appears and where the chain popup shows, and they are cleared when the board settles.
        /// </summary>
        private Slot _swapA;
        private Slot _swapB;

        void Awake()
        {
            main = this;
        }

        void OnDestroy()
        {
            // Only the current instance clears the statics. This keeps an older instance destroyed
            // later from wiping a newer session's main and logic.
            if (main == this)
            {
                main = null;
                logic = null;
            }
        }

        /// <summary>Slots claimed by pieces of one kind (fireworks picking targets), shared until released.</summary>
        public static List<Slot> GetSelectedSlots(Type type)
        {
            List<Slot> list;
            if (!_selectedSlots.TryGetValue(type, out list))
            {
                list = new List<Slot>();
                _selectedSlots[type] = list;
            }
            return list;
        }

        public void StartSession(int levelNum)
        {
            // Stopping coroutines ends a board loop, swap or end routine left over from an earlier
            // session on this object.
            StopAllCoroutines();
            this.levelNum = levelNum;
            // These statics outlive a level, so they are reset here, along with the mole and
            // roller pauses.
            EventCount = 0;
            MovesCount = 0;
            _selectedSlots.Clear();
            animate = 0;
            matching = 0;
            _paused = false;
            _ending = false;
            _turnPending = false;
            _shuffling = false;
            _chain = 0;
            Mole.Pause = false;
            Roller.PauseCrushing = false;
            if (AnimationAssistant.main != null)
            {
                AnimationAssistant.main.SwapChecker = null;
            }
            // The loaded field must belong to this level: level 7 needs the LevelId "st007". It
            // must also have slots. Otherwise logic stays null, isPlaying stays false and no loop
            // starts.
            if (LevelLoadController.currFieldData == null || LevelLoadController.currFieldData.LevelId != "st" + levelNum.ToString("D3") || FieldAssistant.main.allSlots.Count == 0)
            {
                Debug.LogError("[SessionAssistant] level " + levelNum + " has no board");
                logic = null;
                _started = false;
                isPlaying = false;
                return;
            }
            logic = new CollectLevelLogic(levelNum, LevelLoadController.currFieldData, LevelLoadController.currLevelBalance);
            logic.Start();
            _started = true;
            // _paused and _ending were just reset, so isPlaying becomes true here.
            UpdatePlaying();
            // The hint timer counts from the start of the level.
            _idleSince = Time.time;

            GameController game = MonoSingleton<GameController>.Instance;
            if (game != null)
            {
                game.Match3LevelStarted(true);
                game.DailyChallenges.StartMatch3Level(true);
                if (MonoSingleton<StorageController>.Instance != null)
                {
                    // The started level is saved at once.
                    MonoSingleton<StorageController>.Instance.SaveAll(true);
                }
            }
            // Booster bombs are placed before the tutorial and the board loop start; the loop then
            // resolves anything they cause.
            ApplySelectedBoosters();
            ShowUnlockedHammer();
            StartTutorial();
            StartCoroutine(BoardRoutine());
        }

        /// <summary>
        /// The boosters chosen before the level are spent and put on the board: Bomb one bomb,
        /// TwoBombs two, Dynamite a bigger one, Warhead the biggest, Lightning a line bomb,
        /// DynamiteAndLightning both. The hammer is used during play, so it starts deselected.
        /// </summary>
        private void ApplySelectedBoosters()
        {
            GameController game = MonoSingleton<GameController>.Instance;
            if (game == null)
            {
                return;
            }
            game.DeselectBooster(BoosterType.Hammer);
            foreach (BoosterType type in (BoosterType[])Enum.GetValues(typeof(BoosterType)))
            {
                if (type == BoosterType.Hammer || !game.IsBoosterSelected(type))
                {
                    continue;
                }
                // The booster is deselected before UseBooster. If UseBooster fails, the booster
                // still ends unselected, and neither analytics nor a bomb follow.
                game.DeselectBooster(type);
                if (!game.UseBooster(type))
                {
                    continue;
                }
                logic.AnalyticsCollector.OnUseBooster(type);
                switch (type)
                {
                    case BoosterType.Bomb:
                        PlaceBoosterBomb(1);
                        break;
                    case BoosterType.TwoBombs:
                        PlaceBoosterBomb(1);
                        PlaceBoosterBomb(1);
                        break;
                    case BoosterType.Dynamite:
                        PlaceBoosterBomb(2);
                        break;
                    case BoosterType.Warhead:
                        PlaceBoosterBomb(3);
                        break;
                    case BoosterType.Lightning:
                        // The radius -1 is the line bomb, placed through AddCrossBomb.
                        PlaceBoosterBomb(-1);
                        break;
                    case BoosterType.DynamiteAndLightning:
                        PlaceBoosterBomb(2);
                        PlaceBoosterBomb(-1);
                        break;
                }
            }
        }

        /// <summary>The hammer the last won level unlocked (its unlock key scheduled) is announced once, as its button appears.</summary>
        private void ShowUnlockedHammer()
        {
            GameController game = MonoSingleton<GameController>.Instance;
            // The key is null when there is no GameController, so game is non-null in the test
            // below.
            string key = game != null ? game.FUE.GetUnlockBoosterFUEKey(BoosterType.Hammer) : null;
            if (key != null && game.FUE.IsFUEScheduled(key) && UIMainController.HasInstance && UIMainController.Instance.HasWindow("BoosterUnlocked"))
            {
                // Clearing the scheduled key lets the popup appear only once.
                game.FUE.ClearScheduledFUE(key);
                UIMainController.Instance.GetWindow<UIBoosterUnlockedWindow>("BoosterUnlocked").SetData(BoosterType.Hammer).OpenPopup(null);
            }
        }

        /// <summary>A bomb of that radius (-1: a line bomb) on a random plain chip.</summary>
        private void PlaceBoosterBomb(int radius)
        {
            // Only an unlocked, matchable, replaceable chip may become a bomb. If no slot
            // qualifies, nothing is placed.
            Slot slot = FieldAssistant.main.GetRandomSlot(s => s.GetChip() != null && !s.IsLocked() && s.GetChip().IsMatchable() && !s.GetChip().lockReplace, null);
            if (slot == null)
            {
                return;
            }
            if (radius < 0)
            {
                FieldAssistant.main.AddCrossBomb(slot);
            }
            else
            {
                FieldAssistant.main.AddPowerup(slot.x, slot.y, radius);
            }
        }

        private void StartTutorial()
        {
            // Tutorial controllers from an earlier start on this object are destroyed, so at most
            // one runs.
            foreach (FUEController old in GetComponents<FUEController>())
            {
                Destroy(old);
            }
            GameController game = MonoSingleton<GameController>.Instance;
            if (game == null)
            {
                return;
            }
            FUEController fue = null;
            // A per-level tutorial takes precedence. The time-level tutorial plays only on a
            // time-limited level whose key is not yet scheduled. The key is scheduled and saved
            // before the tutorial starts, so it is not shown again.
            if (FUEController.fues.ContainsKey(levelNum))
            {
                fue = FUEController.fues[levelNum](gameObject);
            }
            else if (logic.timeLimited && !game.FUE.IsFUEScheduled(TIME_LEVEL_FUE_SHOWN))
            {
                game.FUE.ScheduleFUE(TIME_LEVEL_FUE_SHOWN);
                MonoSingleton<StorageController>.Instance.SaveAll(true);
                fue = FUEController.timeLevelFUE(gameObject);
            }
            if (fue != null)
            {
                fue.levelNum = levelNum;
                fue.StartTutor();
            }
        }

        private void UpdatePlaying()
        {
            // Every change to _started, _paused or _ending must be followed by this call, since
            // Update and the player actions read only isPlaying.
            isPlaying = _started && !_paused && !_ending;
        }

        public void SetPause(bool paused)
        {
            _paused = paused;
            UpdatePlaying();
        }

        /// <summary>Nothing falls, matches, explodes or waits on the board.</summary>
        public bool CanIWait()
        {
            return !_falling && !_turnPending && !_shuffling && animate == 0 && matching == 0 && !IsAnyPieceBusy();
        }

        private bool IsAnyPieceBusy()
        {
            if (FieldAssistant.main == null)
            {
                return false;
            }
            // A slot waiting on a rainbow strike makes the board busy. So does a chip being
            // destroyed or a behaviour still matching.
            foreach (Slot s in FieldAssistant.main.allSlots)
            {
                if (s.waitChip)
                {
                    return true;
                }
                Chip c = s.GetChip();
                if (c != null && (c.destroing || (c.behaviour != null && c.behaviour.matching)))
                {
                    return true;
                }
            }
            return false;
        }

        void Update()
        {
            if (!isPlaying || logic == null)
            {
                return;
            }
            // Time only runs while the field camera shows the field.
            if (logic.timeLimited && FieldCamera.Instance != null && FieldCamera.Instance.IsFieldShown)
            {
                logic.UpdateTime(Time.deltaTime);
            }
            // Any activity restarts the idle timer and re-arms the hint, so a hint shows again
            // after each new still period.
            if (!CanIWait())
            {
                _idleSince = Time.time;
                _hintShown = false;
            }
            else if (showHint && !_hintShown && Time.time - _idleSince >= hintDelay)
            {
                // The flag is set before searching, so a board with no move is not searched every
                // frame.
                _hintShown = true;
                Slot[] move = FindMove();
                if (move != null)
                {
                    foreach (Slot s in move)
                    {
                        // A power-up found by FindMove comes back as the same slot twice, so its
                        // hint plays twice on one chip.
                        s.GetChip().animation.Play("Hint");
                    }
                }
            }
        }

        #region PLAYER ACTIONS

        public void SwapByPlayer(Slot a, Slot b)
        {
            if (!isPlaying || !CanIWait())
            {
                return;
            }
            Chip ca = a.GetChip();
            Chip cb = b.GetChip();
            // Both chips must exist, neither may be swap-locked, and neither slot may be locked.
            // AnimationAssistant may then veto the swap as well.
            if (ca == null || cb == null || ca.lockSwap || cb.lockSwap || a.IsLocked() || b.IsLocked())
            {
                return;
            }
            if (AnimationAssistant.main != null && !AnimationAssistant.main.CanSwap(ca, cb))
            {
                return;
            }
            StartCoroutine(SwapRoutine(a, b, ca, cb));
        }

        private IEnumerator SwapRoutine(Slot a, Slot b, Chip ca, Chip cb)
        {
            // animate holds the board loop for the whole routine and is lowered on both exits.
            animate++;
            // The chips are placed in their new slots first, so HasMatchAt sees the swapped
            // layout.
            a.slotForChip.SetChip(cb);
            b.slotForChip.SetChip(ca);
            yield return new WaitForSeconds(swapDuration);

            bool pa = ca.powerup != Chip.PowerupType.None;
            bool pb = cb.powerup != Chip.PowerupType.None;
            // A swap is valid if it moves a power-up or if either slot now lies in a line of three
            // of one id.
            bool valid = pa || pb || HasMatchAt(a) || HasMatchAt(b);
            if (!valid)
            {
                AudioAssistant.Shot("SwapBack");
                a.slotForChip.SetChip(ca);
                b.slotForChip.SetChip(cb);
                yield return new WaitForSeconds(swapDuration);
                animate--;
                yield break;
            }
            // The swapped slots are kept so that ProcessMatches can put a bomb where the player
            // swapped.
            _swapA = a;
            _swapB = b;
            CountMove();
            if (pa || pb)
            {
                EventCount++;
                if (pa && pb)
                {
                    // When MixPowerups reports no combined effect, each power-up fires with the
                    // other as its partner.
                    if (!BoostManager.MixPowerups(ca, cb))
                    {
                        Activate(ca, cb);
                        Activate(cb, ca);
                    }
                }
                else
                {
                    // A single power-up fires with the chip it was swapped with as its partner.
                    Activate(pa ? ca : cb, pa ? cb : ca);
                }
            }
            animate--;
        }

        /// <summary>Sets off a power-up; a rainbow takes the colour of the chip it was swapped with.</summary>
        private void Activate(Chip powerup, Chip other)
        {
            if (powerup.destroing)
            {
                return;
            }
            if (powerup.powerup == Chip.PowerupType.Rainbow)
            {
                // A partner that is absent or not matchable, such as a tap or another power-up,
                // makes the rainbow use the most common colour.
                int id = other != null && other.IsMatchable() ? other.id : FieldAssistant.main.GetMostCommonChipId();
                powerup.GetComponent<Rainbow>().ActivateForChips(id);
            }
            else
            {
                powerup.DestroyChip();
            }
        }

        /// <summary>A second tap on a power-up sets it off, as a move.</summary>
        public void ActivatePowerup(Slot slot)
        {
            Chip chip = slot.GetChip();
            if (!isPlaying || !CanIWait() || chip == null || chip.powerup == Chip.PowerupType.None || slot.IsLocked())
            {
                return;
            }
            CountMove();
            EventCount++;
            Activate(chip, null);
        }

        private void CountMove()
        {
            // The turn is marked pending so that EndTurn runs once the board settles. The chain
            // count restarts for this move.
            MovesCount++;
            logic.OnMove();
            _turnPending = true;
            _chain = 0;
        }

        /// <summary>Leaves the level from the settings panel: a lost level, back to the garden.</summary>
        public void QuitLevel()
        {
            // A second quit while ending does nothing.
            if (_ending)
            {
                return;
            }
            _ending = true;
            UpdatePlaying();
            if (logic != null)
            {
                // Quitting is reported as a failure that was not near a win.
                logic.AnalyticsCollector.OnLevelFailed(false);
            }
            GameController game = MonoSingleton<GameController>.Instance;
            if (game != null)
            {
                game.LoseMatch3Level("Quit match3 level " + levelNum);
                game.QuitMatch3Level();
            }
            else
            {
                // Without a GameController the garden scene is loaded directly.
                SceneManager.LoadScene("GardenScene");
            }
        }

        #endregion

        #region BOARD LOOP

        /// <summary>
        /// The loop works in a fixed order: wait for animation and matching, then gravity, busy
        /// pieces, jam, matches, gnomes and the end of the turn, then the win, fail and shuffle
        /// checks. Any step that acts restarts from the top, so gravity always runs again first.
        /// </summary>
        private IEnumerator BoardRoutine()
        {
            while (true)
            {
                if (animate > 0 || matching > 0)
                {
                    yield return null;
                    continue;
                }
                // GravityStep returns true while something moved. _falling keeps CanIWait false in
                // the meantime.
                if (FieldAssistant.main.GravityStep())
                {
                    _falling = true;
                    yield return new WaitForSeconds(fallStep);
                    continue;
                }
                _falling = false;
                if (IsAnyPieceBusy())
                {
                    yield return null;
                    continue;
                }
                if (CarryJam())
                {
                    yield return null;
                    continue;
                }
                List<MatchGroup> groups = FindMatches();
                if (groups.Count > 0)
                {
                    // Each round of matches after a move raises _chain. A first match plus two
                    // cascades gives 3.
                    _chain++;
                    EventCount++;
                    ProcessMatches(groups);
                    yield return new WaitForSeconds(0.1f);
                    continue;
                }
                // Gnomes are freed only once no match remains.
                FreeGnomes();
                if (_turnPending)
                {
                    // EndTurn may move moles and start rollers, so the loop goes round again
                    // before any win check.
                    _turnPending = false;
                    EndTurn();
                    continue;
                }
                _swapA = null;
                _swapB = null;
                if (isPlaying && !_ending)
                {
                    // IsComplete is checked before IsFailed, so when both hold the level counts as
                    // won.
                    if (logic.IsComplete())
                    {
                        // EndRoutine sets _ending at once, so this branch is not taken again on
                        // later passes.
                        StartCoroutine(EndRoutine(true));
                    }
                    else if (logic.IsFailed())
                    {
                        StartCoroutine(EndRoutine(false));
                    }
                    else if (FindMove() == null)
                    {
                        // The shuffle is awaited inline, then the board is checked again from the
                        // top.
                        yield return StartCoroutine(ShuffleRoutine());
                        continue;
                    }
                }
                yield return null;
            }
        }

        private void EndTurn()
        {
            // The popup shows only for at least two rounds after a swap, and its level is capped
            // at 3: a chain of 5 shows as 3.
            if (_chain >= 2 && _swapA != null)
            {
                HUDController.ShowExplosionChainPopup(_swapA.transform.position, Mathf.Min(_chain, 3));
            }
            _chain = 0;
            // The logic hears of the turn's end before moles move and rollers roll.
            logic.OnTurnEnd();
            // A copy of the cache is iterated, so pieces can leave it while they act.
            foreach (Component c in FieldAssistant.main.GetCachedItems(typeof(Mole)).ToArray())
            {
                ((Mole)c).Move();
            }
            foreach (Component c in FieldAssistant.main.GetCachedItems(typeof(Roller)).ToArray())
            {
                ((Roller)c).TryRoll();
            }
        }

        private bool CarryJam()
        {
            bool carried = false;
            foreach (Chip c in FieldAssistant.main.allChips)
            {
                Juice juice = c.GetComponent<Juice>();
                // Jam on an exit slot that is not already being destroyed is carried off. The true
                // result makes the loop wait and rerun gravity.
                if (juice != null && c.parentSlot.slot.exit && !c.destroing)
                {
                    juice.Carry();
                    carried = true;
                }
            }
            return carried;
        }

        private void FreeGnomes()
        {
            foreach (Component c in FieldAssistant.main.GetCachedItems(typeof(Gnome)).ToArray())
            {
                ((Gnome)c).TryFree();
            }
        }

        private IEnumerator EndRoutine(bool win)
        {
            // Ending stops input and the timer, and disables the HUD buttons.
            _ending = true;
            UpdatePlaying();
            HUDController.DisableButtons();
            if (UIMainController.HasInstance && UIMainController.Instance.HasWindow("Match3Alice"))
            {
                HUDController.ShowAlice(win);
            }
            if (win)
            {
                logic.AnalyticsCollector.OnLevelCompleted(logic.movesLeft);
            }
            else
            {
                // A loss is reported with the near-win flag. A win is reported with the moves
                // left.
                logic.AnalyticsCollector.OnLevelFailed(IsNearWin());
            }
            yield return new WaitForSeconds(endDelay);

            GameController game = MonoSingleton<GameController>.Instance;
            if (game != null)
            {
                // A loss is reported to GameController. A win inside an unfinished run opens the
                // next level and leaves without saving or changing scene. Any other win completes
                // the level, outside a run only, and clears the level-started mark.
                if (!win)
                {
                    game.LoseMatch3Level("Match3 level " + levelNum + " lost");
                }
                else if (LevelLoadController.SequenceMode != LevelSequenceMod.None && !LevelLoadController.IsSequenceComplete())
                {
                    // The next level of the run is opened through its goals window, in this scene.
                    LevelLoadController.LoadNextLevelFromSequence();
                    yield break;
                }
                else
                {
                    if (LevelLoadController.SequenceMode == LevelSequenceMod.None)
                    {
                        // The reward comes from the level balance, or 0 without one.
                        game.CompleteMatch3Level(STARS_REWARD, logic.balance != null ? logic.balance.levelReward : 0);
                    }
                    game.Match3LevelStarted(false);
                    game.DailyChallenges.StartMatch3Level(false);
                }
                if (MonoSingleton<StorageController>.Instance != null)
                {
                    MonoSingleton<StorageController>.Instance.SaveAll(true);
                }
            }
            // SceneLoader is used when present; otherwise the garden scene is loaded directly.
            if (MonoSingleton<SceneLoader>.Instance != null)
            {
                MonoSingleton<SceneLoader>.Instance.LoadGarden();
            }
            else
            {
                SceneManager.LoadScene("GardenScene");
            }
        }

        /// <summary>A lost level whose goals were all but reached (at most three pieces short).</summary>
        private bool IsNearWin()
        {
            // Only collect logic has targets, so other logic never counts as near a win.
            var collect = logic as CollectLevelLogic;
            if (collect == null)
            {
                return false;
            }
            int left = 0;
            foreach (CollectLevelLogic.CollectTarget t in collect.AllTargets)
            {
                // Surplus counts as zero. Targets of 10 with 8 collected, 5 with 4, and 3 with 5
                // leave 2 + 1 + 0 = 3, which is near a win.
                left += Mathf.Max(0, t.need - t.count);
            }
            return left <= 3;
        }

        #endregion

        #region MATCHES

        /// <summary>
        /// A group is one or more runs of three or more that share slots. The flags record which
        /// directions it spans, and longest is its longest single run.
        /// </summary>
        private class MatchGroup
        {
            public readonly List<Slot> slots = new List<Slot>();
            public bool horizontal;
            public bool vertical;
            public int longest;
        }

        private static int MatchId(Slot s)
        {
            if (s == null)
            {
                return -1;
            }
            Chip c = s.GetChip();
            // An empty slot gives -1, as does a chip that is not matchable or a block that does
            // not hold its chip. A chip under a lock keeps its id and can still match.
            return c != null && c.IsMatchable() && (s.block == null || s.block.HoldsChip) ? c.id : -1;
        }

        private bool HasMatchAt(Slot s)
        {
            int id = MatchId(s);
            if (id < 0)
            {
                return false;
            }
            // The line is counted through s in both directions, so a chip in the middle counts.
            // One match on each side makes 3.
            return LineLength(s, id, Side.Left, Side.Right) >= 3 || LineLength(s, id, Side.Bottom, Side.Top) >= 3;
        }

        private static int LineLength(Slot s, int id, Side back, Side forth)
        {
            int n = 1;
            for (Slot t = s[back]; t != null && MatchId(t) == id; t = t[back])
            {
                n++;
            }
            for (Slot t = s[forth]; t != null && MatchId(t) == id; t = t[forth])
            {
                n++;
            }
            return n;
        }

        private List<MatchGroup> FindMatches()
        {
            var runs = new List<KeyValuePair<List<Slot>, bool>>();
            foreach (Slot s in FieldAssistant.main.allSlots)
            {
                int id = MatchId(s);
                if (id < 0)
                {
                    continue;
                }
                foreach (bool horizontal in new[] { true, false })
                {
                    Side back = horizontal ? Side.Left : Side.Bottom;
                    Side forth = horizontal ? Side.Right : Side.Top;
                    // A run is started only at its left or bottom end, so each run is recorded
                    // once.
                    if (MatchId(s[back]) == id)
                    {
                        continue;
                    }
                    var run = new List<Slot> { s };
                    for (Slot t = s[forth]; t != null && MatchId(t) == id; t = t[forth])
                    {
                        run.Add(t);
                    }
                    if (run.Count >= 3)
                    {
                        runs.Add(new KeyValuePair<List<Slot>, bool>(run, horizontal));
                    }
                }
            }
            var groups = new List<MatchGroup>();
            foreach (KeyValuePair<List<Slot>, bool> run in runs)
            {
                // A run joins the first group it shares a slot with. A horizontal and a vertical
                // run of three crossing at one slot form a group of 5 with both flags set.
                MatchGroup group = groups.Find(g => run.Key.Exists(g.slots.Contains));
                if (group == null)
                {
                    group = new MatchGroup();
                    groups.Add(group);
                }
                foreach (Slot s in run.Key)
                {
                    if (!group.slots.Contains(s))
                    {
                        group.slots.Add(s);
                    }
                }
                group.horizontal |= run.Value;
                group.vertical |= !run.Value;
                group.longest = Mathf.Max(group.longest, run.Key.Count);
            }
            return groups;
        }

        private void ProcessMatches(List<MatchGroup> groups)
        {
            foreach (MatchGroup group in groups)
            {
                // The colour and the source are read before ProcessMatch clears the slots.
                int color = MatchId(group.slots[0]);
                int radius = -1;
                // A cross makes a bomb of radius 2, or 3 from 7 slots up; two crossing runs of 4
                // give 7. A straight run of 5 or more gives radius 1, a run of 4 gives 0, and a
                // run of 3 gives no bomb.
                if (group.horizontal && group.vertical)
                {
                    radius = group.slots.Count >= 7 ? 3 : 2;
                }
                else if (group.longest >= 5)
                {
                    radius = 1;
                }
                else if (group.longest == 4)
                {
                    radius = 0;
                }
                // The bomb goes on the swapped slot if it is in the group. Otherwise it goes on
                // the middle slot: index 2 of 5.
                Slot spot = group.slots.Contains(_swapA) ? _swapA : group.slots.Contains(_swapB) ? _swapB : group.slots[group.slots.Count / 2];
                ChipBehaviour source = group.slots[0].GetChip().behaviour;

                // Each neighbour outside the group is listed once. After the match, each is told
                // the colour through ProcessNearMatch.
                var near = new List<Slot>();
                foreach (Slot s in group.slots)
                {
                    foreach (Side side in Utils.straightSides)
                    {
                        Slot n = s[side];
                        if (n != null && !group.slots.Contains(n) && !near.Contains(n))
                        {
                            near.Add(n);
                        }
                    }
                }
                foreach (Slot s in group.slots)
                {
                    s.ProcessMatch(true, true, false);
                }
                foreach (Slot n in near)
                {
                    n.ProcessNearMatch(color);
                }
                // Energy is the group size less two: 3 chips give 1 and 5 give 3.
                logic.CollectEnergy(group.slots.Count - 2, source);
                if (radius >= 0)
                {
                    // If the chosen slot is still occupied after matching, the first empty slot
                    // without a block is used. If there is none, no bomb is made.
                    if (spot.GetChip() != null || spot.block != null)
                    {
                        spot = group.slots.Find(s => s.GetChip() == null && s.block == null);
                    }
                    if (spot != null)
                    {
                        FieldAssistant.main.AddPowerup(spot.x, spot.y, radius);
                        AudioAssistant.Shot("CreateBomb");
                    }
                }
            }
        }

        #endregion

        #region MOVES AND SHUFFLE

        /// <summary>Two neighbour slots whose swap makes a match, or a power-up slot (twice); null if the board has no move.</summary>
        private Slot[] FindMove()
        {
            foreach (Slot s in FieldAssistant.main.allSlots)
            {
                Chip c = s.GetChip();
                if (c != null && c.powerup != Chip.PowerupType.None && !s.IsLocked() && !c.destroing)
                {
                    return new[] { s, s };
                }
            }
            foreach (Slot s in FieldAssistant.main.allSlots)
            {
                // Only right and top neighbours are tried, so each pair is tested once.
                foreach (Side side in new[] { Side.Right, Side.Top })
                {
                    Slot n = s[side];
                    if (n == null || !Swappable(s) || !Swappable(n))
                    {
                        continue;
                    }
                    Chip a = s.GetChip();
                    Chip b = n.GetChip();
                    // The trial swap sets the chip references directly, without SetChip, and
                    // restores them before returning. This leaves the board and its visuals
                    // unchanged.
                    s.slotForChip.chip = b;
                    n.slotForChip.chip = a;
                    a.parentSlot = n.slotForChip;
                    b.parentSlot = s.slotForChip;
                    bool match = HasMatchAt(s) || HasMatchAt(n);
                    s.slotForChip.chip = a;
                    n.slotForChip.chip = b;
                    a.parentSlot = s.slotForChip;
                    b.parentSlot = n.slotForChip;
                    if (match)
                    {
                        return new[] { s, n };
                    }
                }
            }
            return null;
        }

        private static bool Swappable(Slot s)
        {
            Chip c = s.GetChip();
            return c != null && !c.lockSwap && !c.destroing && !s.IsLocked();
        }

        /// <summary>Deals the plain chips' colours anew until the board has a move and no ready match.</summary>
        private IEnumerator ShuffleRoutine()
        {
            // _shuffling keeps CanIWait false for the whole shuffle.
            _shuffling = true;
            HUDController.ShowShufflePopup();
            yield return new WaitForSeconds(0.6f);
            // Only unlocked, matchable, replaceable chips that carry a Berry are re-dealt.
            var slots = FieldAssistant.main.allSlots.FindAll(s => s.GetChip() != null && !s.IsLocked() && s.GetChip().IsMatchable() && !s.GetChip().lockReplace && s.GetChip().GetComponent<Berry>() != null);
            var ids = slots.ConvertAll(s => s.GetChip().id);
            // Up to 50 deals shuffle the same colours. The last deal draws fresh random ids
            // instead.
            for (int attempt = 0; attempt < 50; attempt++)
            {
                for (int i = ids.Count - 1; i > 0; i--)
                {
                    int j = UnityEngine.Random.Range(0, i + 1);
                    int t = ids[i];
                    ids[i] = ids[j];
                    ids[j] = t;
                }
                if (attempt == 49)
                {
                    for (int i = 0; i < ids.Count; i++)
                    {
                        ids[i] = ChipSet.GetRandomChipId();
                    }
                }
                for (int i = 0; i < slots.Count; i++)
                {
                    // Only slots whose id changed get a new chip.
                    if (slots[i].GetChip().id != ids[i])
                    {
                        FieldAssistant.main.GetNewSimpleChip(slots[i], ids[i]);
                    }
                }
                // A deal is kept once it has no ready match and has a move. If all 50 deals fail,
                // the board loop checks it again afterwards.
                if (FindMatches().Count == 0 && FindMove() != null)
                {
                    break;
                }
            }
            yield return new WaitForSeconds(0.6f);
            HUDController.HideShufflePopup();
            _shuffling = false;
        }

        #endregion
    }
}
