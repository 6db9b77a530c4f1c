/*
 * A mole on the board (cell attribute isMole): it cannot be matched, swapped or moved by gravity;
 * after each move it digs over to a neighbouring slot that holds a plain chip (the chip takes its
 * place), unless moles are paused. Only a blast or a booster drives it off. Moles stay in the
 * field's item cache while they exist.
 */
using System.Collections.Generic;

namespace Match3Engine
{
    public class Mole : ChipBehaviour
    {
        /// <summary>While true no mole moves.</summary>
        public static bool Pause;

        public int moleType;

        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Mole";
            chip.id = 10;
            chip.lockMatch = true;
            chip.lockSwap = true;
            chip.lockGravity = true;
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.CacheItem(this);
            }
        }

        void OnDestroy()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.RemoveCachedItem(this);
            }
        }

        /// <summary>One step to a random neighbour holding a plain chip.</summary>
        public void Move()
        {
            Chip chip = GetChip();
            if (Pause || chip.destroing || chip.parentSlot == null)
            {
                return;
            }
            Slot from = chip.parentSlot.slot;
            var options = new List<Slot>();
            foreach (Side side in Utils.straightSides)
            {
                Slot s = from[side];
                if (s != null && !s.IsLocked() && s.GetChip() != null && s.GetChip().IsMatchable() && !s.GetChip().lockReplace)
                {
                    options.Add(s);
                }
            }
            if (options.Count == 0)
            {
                return;
            }
            Slot to = options[UnityEngine.Random.Range(0, options.Count)];
            Chip other = to.GetChip();
            to.slotForChip.SetChip(chip);
            from.slotForChip.SetChip(other);
        }

        void ClearChipFunction()
        {
            MonoSingleton<PoolManager>.Instance.SoilCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            AudioAssistant.Shot("ChipCrush");
            FieldAssistant.main.RemoveCachedItem(this);
            Despawn();
        }
    }
}
