/*
 * A bottle block on a slot, a target fireworks aim at; it breaks like any block (bottle effect).
 */
namespace Match3Engine
{
    public class Bottle : Block
    {
        protected override UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return pools.BottleCrushEffect_Pool;
        }
    }
}
