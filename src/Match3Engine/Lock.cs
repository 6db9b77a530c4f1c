/*
 * A lock on a chip (cell attribute locks, the number of hits): the chip inside can still be matched
 * but cannot be swapped or fall; a match of the chip, an explosion or a booster breaks one level.
 */
namespace Match3Engine
{
    public class Lock : Block
    {
        public override bool HoldsChip
        {
            get { return true; }
        }

        protected override UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return pools.LockCrushEffect_Pool;
        }
    }
}
