/*
 * Ground that fills a slot (cell attribute ground): level hits dig it out (stones add one), a match
 * next to it or a blast is a hit. Dug out, it gives up what it held: jewels count for the diamond
 * goal, a bomb appears in the slot. Grounds stay in the field's item cache while they exist.
 */
using Match3Level;

namespace Match3Engine
{
    public class Ground : ChipBehaviour
    {
        public int Jewels;
        public int level = 1;
        public bool withBomb;

        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Ground";
            chip.id = Constants.COLLECT_DIAMOND_ID;
            chip.lockMatch = true;
            chip.lockSwap = true;
            chip.lockGravity = true;
            chip.friable = true;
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

        /// <summary>Sets the ground up from the cell's ground kind (LevelData.GROUND_*).</summary>
        public void Setup(string kind)
        {
            Jewels = kind.Contains("DOUBLE_DIAMONDS") ? 2 : kind.Contains("DIAMONDS") ? 1 : 0;
            level = kind.Contains("STONES") ? 2 : 1;
            withBomb = kind == LevelData.GROUND_WITH_BOMB;
        }

        void ClearChipFunction()
        {
            Chip chip = GetChip();
            PoolManager pools = MonoSingleton<PoolManager>.Instance;
            pools.SoilCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            level--;
            if (level > 0)
            {
                chip.destroing = false;
                return;
            }
            Slot slot = chip.parentSlot != null ? chip.parentSlot.slot : null;
            if (Jewels > 0 && SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData
                {
                    id = Constants.COLLECT_DIAMOND_ID, item = transform, bornPos = transform.position,
                    objGenerator = () => pools.GroundCoin_Pool.GetObject().Spawn(null, transform.position).gameObject
                });
            }
            chip.ParentRemove();
            FieldAssistant.main.RemoveCachedItem(this);
            Despawn();
            if (withBomb && slot != null)
            {
                FieldAssistant.main.AddPowerup(slot.x, slot.y, 0);
            }
        }
    }
}
