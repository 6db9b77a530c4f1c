/*
 * A stone that fills a slot (cell attribute stone): it has level hits (level 1 is a damaged stone)
 * and breaks by matches next to it, explosions and boosters.
 */
namespace Match3Engine
{
    public class Stone : Block
    {
        protected override ParticleEffectBase CrushEffect()
        {
            if (PoolManager.Instance != null && PoolManager.Instance.StoneCrushEffect_Pool != null)
            {
                return PoolManager.Instance.StoneCrushEffect_Pool.GetObject();
            }
            return base.CrushEffect();
        }
    }
}
