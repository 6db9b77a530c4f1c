/*
 * A bottle block on a slot, a target fireworks aim at; it breaks like any block (bottle effect).
 */
namespace Match3Engine
{
    public class Bottle : Block
    {
        protected override ParticleEffectBase CrushEffect()
        {
            if (PoolManager.Instance != null && PoolManager.Instance.BottleCrushEffect_Pool != null)
            {
                return PoolManager.Instance.BottleCrushEffect_Pool.GetObject();
            }
            return base.CrushEffect();
        }
    }
}
