/*
 * A lawn roller (the level's lawn mowers) at its slot: every chip of its colour that the level
 * collects adds one charge; with activationCharge charges it is charged, and at the end of the
 * move it rolls off in its direction (angle 0 right, 90 up, 180 left, 270 down), blasting every
 * slot on the way, unless crushing is paused. Rollers stay in the field's item cache while they
 * exist.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Roller : ChipBehaviour
    {
        /// <summary>While true no charged roller rolls.</summary>
        public static bool PauseCrushing;

        public int color;
        public int activationCharge = 10;
        public int angle;

        [System.NonSerialized]
        public int charge;
        [System.NonSerialized]
        public bool charged;

        public Slot slot
        {
            get
            {
                Chip chip = GetChip();
                return chip != null && chip.parentSlot != null ? chip.parentSlot.slot : null;
            }
        }

        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Roller";
            chip.id = 9;
            chip.lockMatch = true;
            chip.lockSwap = true;
            chip.lockGravity = true;
            chip.lockDestroy = true;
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

        /// <summary>The level collected a piece with that goal id.</summary>
        public void OnCollect(int id)
        {
            if (charged || id != color)
            {
                return;
            }
            charge++;
            if (charge >= activationCharge)
            {
                charged = true;
            }
        }

        /// <summary>Rolls if charged and not paused; true if it started.</summary>
        public bool TryRoll()
        {
            if (!charged || PauseCrushing || matching || slot == null)
            {
                return false;
            }
            StartCoroutine(RollRoutine());
            return true;
        }

        private IEnumerator RollRoutine()
        {
            matching = true;
            Slot start = slot;
            int dx = Mathf.RoundToInt(Mathf.Cos(angle * Mathf.Deg2Rad));
            int dy = Mathf.RoundToInt(Mathf.Sin(angle * Mathf.Deg2Rad));
            GetChip().ParentRemove();
            SessionAssistant.EventCount++;
            int x = start.x + dx;
            int y = start.y + dy;
            while (x >= 0 && y >= 0 && x < FieldAssistant.fieldWidth && y < FieldAssistant.fieldHeight)
            {
                Slot s = FieldAssistant.main.GetSlot(x, y);
                if (s != null)
                {
                    transform.position = s.transform.position;
                    s.ProcessExplode();
                }
                x += dx;
                y += dy;
                yield return new WaitForSeconds(0.08f);
            }
            MonoSingleton<PoolManager>.Instance.CollectRollerChip_Pool.GetObject().Spawn(null, transform.position);
            FieldAssistant.main.RemoveCachedItem(this);
            Despawn();
        }
    }
}
