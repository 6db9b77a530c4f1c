/*
 * Handles paid and combo power-ups on the match-3 board. Static entry points reach the scene
 * singleton and start its coroutines. MixPowerups merges two equal special chips: two rainbows
 * start a board-wide wave, and two bombs become one bigger bomb. The merged bomb is given one of
 * the ModifyExplosionMap_* delegates, which schedule each slot's ProcessExplode with a delay that
 * grows with distance. The hammer routine checks whether the tapped slot can be hit, plays the
 * effect, then spends and deselects the booster. A flag blocks a new hammer until the current one
 * has fully finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Engine
{
    /// <summary>
    /// Holds the only instance state: the flag that stops hammer uses from overlapping. Everything
    /// else is static or runs as a coroutine on this instance.
    /// </summary>
    public class BoostManager : MonoSingleton<BoostManager>
    {
        private bool _hammerBoosterInProgress;

        /// <summary>
        /// Returns true only when a merge was started. Chips with different power-ups, or bombs
        /// whose radii differ by more than 1, return false and are left untouched.
        /// </summary>
        public static bool MixPowerups(Chip a, Chip b)
        {
            // Coroutines need a live MonoBehaviour, so without the singleton no mix can run.
            if (MonoSingleton<BoostManager>.Instance == null)
            {
                return false;
            }
            if (a.powerup == b.powerup)
            {
                if (a.powerup == Chip.PowerupType.Rainbow)
                {
                    MonoSingleton<BoostManager>.Instance.StartCoroutine(MonoSingleton<BoostManager>.Instance.RainbowMixExposionRoutine(a, b));
                    return true;
                }
                if (a.powerup == Chip.PowerupType.Bomb)
                {
                    Bomb bombA = a.GetComponent<Bomb>();
                    Bomb bombB = b.GetComponent<Bomb>();
                    if (bombA.Radius == bombB.Radius)
                    {
                        // Chip a is moved into b's slot and b is hidden, so the merged bomb
                        // explodes from b's position.
                        b.parentSlot.SetChip(a);
                        b.HideChip();
                        // Two radius-3 bombs cannot grow further, so they get the board-wide map
                        // with a follow-up power-up and +5 energy. Smaller pairs grow by one, for
                        // example 1+1 gives radius 2 with +1 energy.
                        if (bombA.Radius == 3)
                        {
                            bombA.ExplosionMod = ModifyExplosionMap_3_3;
                            bombA.Energy = bombA.Energy + 5;
                        }
                        else
                        {
                            bombA.Radius = bombA.Radius + 1;
                            bombA.Energy = bombA.Energy + 1;
                        }
                        SessionAssistant.EventCount++;
                        a.DestroyChip();
                        return true;
                    }
                    // Mixed pair, for example radii 1 and 2: largerRadius 2 selects
                    // ModifyExplosionMap_1_2. a's radius becomes largerRadius, and energy rises by 2.
                    if (Mathf.Abs(bombA.Radius - bombB.Radius) == 1)
                    {
                        int largerRadius = Mathf.Max(bombA.Radius, bombB.Radius);
                        b.parentSlot.SetChip(a);
                        b.HideChip();
                        if (largerRadius == 1)
                        {
                            bombA.ExplosionMod = ModifyExplosionMap_0_1;
                        }
                        else if (largerRadius == 2)
                        {
                            bombA.ExplosionMod = ModifyExplosionMap_1_2;
                        }
                        else if (largerRadius == 3)
                        {
                            bombA.ExplosionMod = ModifyExplosionMap_2_3;
                        }
                        bombA.Radius = largerRadius;
                        bombA.Energy = bombA.Energy + 2;
                        SessionAssistant.EventCount++;
                        a.DestroyChip();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Blasts a's radius area plus the whole row sy. The row loop skips columns within 2 of sx.
        /// Delay is 0.1 + dist/(Radius+1)*0.15 inside the area; for example, radius 2 at distance 3
        /// gives 0.25s. The row uses a 0.1 factor instead.
        /// </summary>
        private static bool ModifyExplosionMap_0_1(Bomb bomb, int sx, int sy)
        {
            int[,] map = Bomb.explosionMap[bomb.Radius];
            int fieldWidth = FieldAssistant.fieldWidth;
            int reach = bomb.Radius + 1;
            float baseDelay = 0.1f;
            for (int i = 0; i < map.GetLength(0); i++)
            {
                Slot slot = FieldAssistant.main.GetSlot(sx + map[i, 0], sy + map[i, 1]);
                if (slot != null)
                {
                    float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                    float time = baseDelay + distance / reach * 0.15f;
                    // Unity's Invoke calls the slot's ProcessExplode by name after the delay, so
                    // slots pop in a wave instead of all at once.
                    slot.Invoke("ProcessExplode", time);
                }
            }
            for (int i = 0; i < fieldWidth; i++)
            {
                if (Mathf.Abs(i - sx) > 2)
                {
                    Slot slot = FieldAssistant.main.GetSlot(i, sy);
                    if (slot != null)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                        float time = baseDelay + distance / reach * 0.1f;
                        slot.Invoke("ProcessExplode", time);
                    }
                }
            }
            AnimationAssistant.main.Explode(bomb.transform.position, (3 + bomb.Radius) * 0.9f, 15f, 0.2f);
            return true;
        }

        /// <summary>
        /// Returns the offsets the blast of one bomb or a bomb pair will cover, following the same
        /// radius rules as MixPowerups. The board-wide cases (3+3, or a pair whose larger radius is
        /// 3) return the single pair {-1,-1}. Pairs whose radii differ by more than 1 return null.
        /// </summary>
        public static int[,] GetExplosionMapForBomb(Bomb bombA, Bomb bombB = null)
        {
            if (bombB == null)
            {
                return Bomb.explosionMap[bombA.Radius];
            }
            if (bombA.Radius == bombB.Radius)
            {
                if (bombA.Radius == 3)
                {
                    return new int[1, 2] { { -1, -1 } };
                }
                return Bomb.explosionMap[Mathf.Min(bombA.Radius + 1, 3)];
            }
            if (Mathf.Abs(bombA.Radius - bombB.Radius) == 1)
            {
                int largerRadius = Mathf.Max(bombA.Radius, bombB.Radius);
                if (largerRadius == 1)
                {
                    return Bomb.mixExplosionMap[0];
                }
                if (largerRadius == 2)
                {
                    return Bomb.mixExplosionMap[1];
                }
                if (largerRadius == 3)
                {
                    return new int[1, 2] { { -1, -1 } };
                }
            }
            return null;
        }

        /// <summary>
        /// Like ModifyExplosionMap_0_1, but it blasts both row sy and column sx. The gap around the
        /// centre is widened to 3 cells. Column delays use a 0.05 factor, so the vertical arm
        /// travels fastest.
        /// </summary>
        private static bool ModifyExplosionMap_1_2(Bomb bomb, int sx, int sy)
        {
            int[,] map = Bomb.explosionMap[bomb.Radius];
            int fieldWidth = FieldAssistant.fieldWidth;
            int fieldHeight = FieldAssistant.fieldHeight;
            int reach = bomb.Radius + 1;
            float baseDelay = 0.1f;
            for (int i = 0; i < map.GetLength(0); i++)
            {
                Slot slot = FieldAssistant.main.GetSlot(sx + map[i, 0], sy + map[i, 1]);
                if (slot != null)
                {
                    float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                    float time = baseDelay + distance / reach * 0.15f;
                    slot.Invoke("ProcessExplode", time);
                }
            }
            for (int i = 0; i < fieldWidth; i++)
            {
                if (Mathf.Abs(i - sx) > 3)
                {
                    Slot slot = FieldAssistant.main.GetSlot(i, sy);
                    if (slot != null)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                        float time = baseDelay + distance / reach * 0.1f;
                        slot.Invoke("ProcessExplode", time);
                    }
                }
            }
            for (int i = 0; i < fieldHeight; i++)
            {
                if (Mathf.Abs(i - sy) > 3)
                {
                    Slot slot = FieldAssistant.main.GetSlot(sx, i);
                    if (slot != null)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                        float time = baseDelay + distance / reach * 0.05f;
                        slot.Invoke("ProcessExplode", time);
                    }
                }
            }
            AnimationAssistant.main.Explode(bomb.transform.position, (3 + bomb.Radius) * 0.9f, 15f, 0.2f);
            return true;
        }

        /// <summary>
        /// Explodes every slot on the board. Delay is 0.2 + dist/fieldWidth*0.3; for example, width
        /// 8 at distance 4 gives 0.35s. The shake radius scales with the larger board side.
        /// </summary>
        private static bool ModifyExplosionMap_2_3(Bomb bomb, int sx, int sy)
        {
            int fieldWidth = FieldAssistant.fieldWidth;
            int fieldHeight = FieldAssistant.fieldHeight;
            float baseDelay = 0.2f;
            for (int i = 0; i < fieldWidth; i++)
            {
                for (int j = 0; j < fieldHeight; j++)
                {
                    Slot slot = FieldAssistant.main.GetSlot(i, j);
                    if (slot != null)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                        float time = baseDelay + distance / fieldWidth * 0.3f;
                        slot.Invoke("ProcessExplode", time);
                    }
                }
            }
            AnimationAssistant.main.Explode(bomb.transform.position, Mathf.Max(fieldWidth, fieldHeight) * 0.7f, 20f, 0.2f);
            return true;
        }

        private static bool ModifyExplosionMap_3_3(Bomb bomb, int sx, int sy)
        {
            int fieldWidth = FieldAssistant.fieldWidth;
            int fieldHeight = FieldAssistant.fieldHeight;
            float baseDelay = 0.2f;
            for (int i = 0; i < fieldWidth; i++)
            {
                for (int j = 0; j < fieldHeight; j++)
                {
                    Slot slot = FieldAssistant.main.GetSlot(i, j);
                    if (slot != null)
                    {
                        float distance = Mathf.Sqrt(Mathf.Pow(sx - slot.x, 2f) + Mathf.Pow(sy - slot.y, 2f));
                        float time = baseDelay + distance / fieldWidth * 0.3f;
                        slot.Invoke("ProcessExplode", time);
                    }
                }
            }
            AnimationAssistant.main.Explode(bomb.transform.position, Mathf.Max(fieldWidth, fieldHeight) * 0.7f, 20f, 0.2f);
            // Differs from ModifyExplosionMap_2_3 only by this call, which queues a new power-up
            // at the blast centre after 0.5s.
            FieldAssistant.main.AddPowerupWithDelay(sx, sy, 2, 0.5f);
            return true;
        }

        /// <summary>
        /// The pause button is enabled as soon as the routine starts, even when the routine then
        /// rejects the slot.
        /// </summary>
        public static void ApplyHammerBoost(Slot slot, UnityAction callback)
        {
            if (MonoSingleton<BoostManager>.Instance != null)
            {
                MonoSingleton<BoostManager>.Instance.StartCoroutine(MonoSingleton<BoostManager>.Instance.ApplyHammerBoosterRoutine(slot, callback));
                HUDController.EnablePauseButton();
            }
        }

        protected IEnumerator RainbowMixExposionRoutine(Chip a, Chip b)
        {
            Slot slotA = a.parentSlot.slot;
            Slot slotB = b.parentSlot.slot;
            // Coordinates are halved with integer division, so the centre snaps to whole cells.
            // For example, x values 2 and 3 give a centre x of 2.
            Vector2 center = new Vector2((slotA.x + slotB.x) / 2, (slotA.y + slotB.y) / 2);
            List<Slot> slots = new List<Slot>(FieldAssistant.main.allSlots);
            slots.Sort((Slot sA, Slot sB) =>
            {
                float sqrDistA = Mathf.Pow(sA.x - center.x, 2f) + Mathf.Pow(sA.y - center.y, 2f);
                float sqrDistB = Mathf.Pow(sB.x - center.x, 2f) + Mathf.Pow(sB.y - center.y, 2f);
                // Sorts by squared distance from the centre. The float difference is truncated to
                // int, so slots whose squared distances differ by less than 1 compare as equal.
                return (int)(sqrDistA - sqrDistB);
            });
            SessionAssistant.EventCount++;
            // These counters are raised here and lowered only at the end of the routine, so they
            // stay raised for the whole wave.
            SessionAssistant.main.animate++;
            SessionAssistant.main.matching++;
            AudioAssistant.Shot(Constants.BombCrushSounds[3]);
            MonoSingleton<PoolManager>.Instance.RainbowMixCrushEffect_Pool.GetObject().Spawn(null, slotB.transform.position);
            // The shake is centred on this manager's transform, not on either chip.
            AnimationAssistant.main.Explode(base.transform.position, Mathf.Max(FieldAssistant.fieldWidth, FieldAssistant.fieldHeight) * 0.6f, 20f, 0.3f);
            slotA.ProcessMatch(false, true, false);
            slotB.ProcessMatch(false, true, false);
            yield return new WaitForSeconds(0.1f);
            int maxDistance = 1;
            Object.Destroy(a.gameObject);
            Object.Destroy(b.gameObject);
            // Explodes the slots nearest-first. Each time the Chebyshev distance from slotB passes
            // the largest seen so far, the routine waits 0.03s, so the blast spreads ring by ring.
            foreach (Slot s in slots)
            {
                s.ProcessExplode();
                // waitChip stays set on every slot until the whole wave has run, then the next
                // loop clears it on all of them.
                s.waitChip = true;
                int distance = Mathf.Max(Mathf.Abs(s.x - slotB.x), Mathf.Abs(s.y - slotB.y));
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    yield return new WaitForSeconds(0.03f);
                }
            }
            foreach (Slot s in slots)
            {
                s.waitChip = false;
            }
            yield return new WaitForSeconds(0.3f);
            SessionAssistant.main.animate--;
            SessionAssistant.main.matching--;
        }

        /// <summary>
        /// Every early exit comes before the flag is set, so a rejected slot plays no effect,
        /// spends no booster and never calls the callback.
        /// </summary>
        private IEnumerator ApplyHammerBoosterRoutine(Slot slot, UnityAction callback)
        {
            if (_hammerBoosterInProgress)
            {
                yield break;
            }
            if (slot.GetObstacle())
            {
                yield break;
            }
            if (slot.GetTransporter() && (slot.GetChip() == null || slot.GetChip().chipType == "Empty"))
            {
                yield break;
            }
            // A Juice chip can be hammered only while its slot is locked. An unlocked one rejects
            // the hammer.
            if (slot.GetChip() && slot.GetChip().chipType == "Juice" && !FieldAssistant.main.IsSlotLocked(slot, false))
            {
                yield break;
            }
            _hammerBoosterInProgress = true;
            EffectBase hammerInst = MonoSingleton<PoolManager>.Instance.HammerBoosterEffect_Pool.GetObject().Spawn(null, slot.transform.position);
            WaitForSeconds wait = new WaitForSeconds(0.5f);
            // The wait object is reused: once before the hit and once before cleanup, about 1s in
            // total.
            yield return wait;
            SessionAssistant.EventCount++;
            // An unlocked rainbow chip is not smashed. Instead it fires for the chip id that is
            // most common on the board.
            if (slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Rainbow && !FieldAssistant.main.IsSlotLocked(slot, false))
            {
                int[] counts = new int[7];
                foreach (Chip chip in FieldAssistant.main.allChips)
                {
                    // Only ids 0–6 are counted. Other ids are ignored.
                    if (chip.id < 7)
                    {
                        counts[chip.id]++;
                    }
                }
                int maxInd = 0;
                int maxCount = 0;
                int i = 0;
                while (i < counts.Length)
                {
                    // The strict > makes ties go to the lowest id; for example, counts {3,5,5,…}
                    // pick id 1. On an empty board maxInd stays 0.
                    if (counts[i] > maxCount)
                    {
                        maxCount = counts[i];
                        maxInd = i;
                    }
                    i++;
                }
                slot.GetChip().GetComponent<Rainbow>().ActivateForChips(maxInd);
                MonoSingleton<PoolManager>.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, slot.transform.position);
                // Analytics record the use only when UseBooster reports success. Deselection and
                // the callback happen either way.
                if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
                {
                    SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
                }
                MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);
                if (callback != null)
                {
                    callback();
                }
            }
            else if (slot.ProcessBooster(BoosterType.Hammer))
            {
                MonoSingleton<PoolManager>.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, slot.transform.position);
                if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
                {
                    SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
                }
                MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);
                if (callback != null)
                {
                    callback();
                }
            }
            MonoSingleton<HUDController>.Instance.hammerButton.Refresh();
            ControlAssistant.UnlockSwap();
            yield return wait;
            // The flag is cleared only after the second wait, so taps during that time are
            // ignored.
            _hammerBoosterInProgress = false;
            hammerInst.Despawn();
        }
    }
}
