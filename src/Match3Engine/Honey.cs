/*
 * Honey over a slot (the level's plague): it matches nothing, cannot move or be swapped, breaks
 * when a match happens next to it or a blast reaches it, and counts for the honey goal.
 */
namespace Match3Engine
{
    public class Honey : ChipBehaviour
    {
        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Honey";
            chip.id = Constants.COLLECT_HONEY_ID;
            chip.lockMatch = true;
            chip.lockSwap = true;
            chip.lockGravity = true;
            chip.friable = true;
        }

        void ClearChipFunction()
        {
            PoolManager pools = MonoSingleton<PoolManager>.Instance;
            pools.HoneyCrushEffect_Pool.GetObject().Spawn(null, transform.position);
            if (SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData
                {
                    id = Constants.COLLECT_HONEY_ID, item = transform, bornPos = transform.position,
                    objGenerator = () => pools.FlyHoney_Pool.GetObject().Spawn(null, transform.position).gameObject
                });
            }
            Despawn();
        }
    }
}
