/*
 * A flowerbed block on a slot, a target fireworks aim at; it breaks like any block (soil effect).
 */
namespace Match3Engine
{
    public class Flowerbed : Block
    {
        protected override ParticleEffectBase CrushEffect()
        {
            if (PoolManager.Instance != null && PoolManager.Instance.SoilCrushEffect_Pool != null)
            {
                return PoolManager.Instance.SoilCrushEffect_Pool.GetObject();
            }
            return base.CrushEffect();
        }
    }
}
