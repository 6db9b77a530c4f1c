/*
 * A stone that fills a slot (cell attribute stone): it has level hits (level 1 is a damaged stone)
 * and breaks by matches next to it, explosions and boosters.
 */
namespace Match3Engine
{
    public class Stone : Block
    {
        protected override UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return pools.StoneCrushEffect_Pool;
        }
    }
}
