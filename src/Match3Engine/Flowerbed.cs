/*
 * A flowerbed block on a slot, a target fireworks aim at; it breaks like any block (soil effect).
 */
namespace Match3Engine
{
    public class Flowerbed : Block
    {
        protected override UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return pools.SoilCrushEffect_Pool;
        }
    }
}
