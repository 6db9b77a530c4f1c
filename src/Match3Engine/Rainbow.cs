/*
 * The rainbow power-up ("fruit mix"): it matches no colour; ActivateForChips strikes every chip of
 * one colour with lightning, destroys them a moment later and then goes itself. Hit by a blast it
 * fires for the colour most common on the board. Rainbows on the board are listed in
 * FieldAssistant.allRainbows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// A rainbow on the board is listed in FieldAssistant.allRainbows from OnPoolExit until
    /// OnPoolEnter or OnDestroy removes it. Its chip is marked as a bonus power-up and locked for
    /// matching.
    /// </summary>
    public class Rainbow : ChipBehaviour
    {
        public const int RAINBOW_ID = 20;

        void Awake()
        {
            Chip chip = GetChip();
            chip.powerup = Chip.PowerupType.Rainbow;
            chip.id = RAINBOW_ID;
            chip.lockMatch = true;
            chip.bonus = true;
        }

        public override void OnPoolExit()
        {
            base.OnPoolExit();
            // The match lock is set again here as well as in Awake, so a rainbow reused from the
            // pool also starts locked.
            GetChip().lockMatch = true;
            // The Contains check keeps the list free of duplicates when the same object leaves the
            // pool more than once.
            if (FieldAssistant.main != null && !FieldAssistant.main.allRainbows.Contains(this))
            {
                FieldAssistant.main.allRainbows.Add(this);
            }
            MonoSingleton<PoolManager>.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, transform.position);
        }

        public override void OnPoolEnter()
        {
            base.OnPoolEnter();
            // Returning to the pool stops a running ActivateRoutine and clears matching. Without
            // this, a reused rainbow could go on striking and keep the board waiting.
            StopAllCoroutines();
            matching = false;
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.allRainbows.Remove(this);
            }
        }

        void OnDestroy()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.allRainbows.Remove(this);
            }
        }

        void ClearChipFunction()
        {
            // Cleared without a swap, no partner colour is known, so the most common chip id on
            // the board is used.
            ActivateForChips(FieldAssistant.main.GetMostCommonChipId());
        }

        public void ActivateForChips(int chipId)
        {
            Chip chip = GetChip();
            // Setting destroing makes Activate in SessionAssistant ignore a second trigger.
            // Together with matching, it also keeps the board loop waiting until Despawn.
            chip.destroing = true;
            matching = true;
            StartCoroutine(ActivateRoutine(chipId));
        }

        private IEnumerator ActivateRoutine(int chipId)
        {
            Chip self = GetChip();
            var targets = new List<Slot>();
            foreach (Chip c in FieldAssistant.main.allChips)
            {
                // Only plain chips of that id are struck. The rainbow itself, chips already being
                // destroyed, chips with no slot and other power-ups are all left alone.
                if (c != self && c.id == chipId && !c.destroing && c.parentSlot != null && c.powerup == Chip.PowerupType.None)
                {
                    targets.Add(c.parentSlot.slot);
                }
            }
            AudioAssistant.Shot("RainbowActivate");
            PoolManager pools = MonoSingleton<PoolManager>.Instance;
            pools.RainbowCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            foreach (Slot s in targets)
            {
                // waitChip marks each target slot as busy for the 0.3 s strike, which holds the
                // board loop still.
                s.waitChip = true;
                SmoothLightning lightning = pools.RainbowLightning_Pool.GetObject();
                // If the pool yields no lightning, only the visual is skipped. The slot is still
                // matched below.
                if (lightning != null)
                {
                    lightning.Strike(transform.position, s.transform.position);
                }
            }
            yield return new WaitForSeconds(0.3f);
            foreach (Slot s in targets)
            {
                s.waitChip = false;
                pools.RainbowChipsDefeatEffect_Pool.GetObject().Spawn(null, s.transform.position);
                s.ProcessMatch(true, true, false);
            }
            // Energy is half the struck chips, rounded down: for example, 7 targets give 3.
            SessionAssistant.logic.CollectEnergy(targets.Count / 2, this);
            yield return new WaitForSeconds(0.1f);
            Despawn();
        }
    }
}
