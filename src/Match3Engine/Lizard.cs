/*
 * A lizard (the level's jellyfish, one pool per colour): it matches as a chip of its colour, and
 * when a match or a blast takes it, it counts for the lizard goal.
 */
namespace Match3Engine
{
    public class Lizard : ChipBehaviour
    {
        void ClearChipFunction()
        {
            Chip chip = GetChip();
            AudioAssistant.Shot("ChipCrush");
            if (SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData
                {
                    id = Constants.COLLECT_LIZARD_ID, item = transform, bornPos = transform.position,
                    objGenerator = () => MonoSingleton<PoolManager>.Instance.FlyLadybug_Pool.GetObject().Spawn(null, transform.position).gameObject
                });
            }
            chip.ParentRemove();
            Despawn();
        }
    }
}
