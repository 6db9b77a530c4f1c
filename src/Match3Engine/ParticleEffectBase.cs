/*
 * A pooled particle effect: on each Spawn it restarts every particle system it holds.
 */
using UnityEngine;

namespace Match3Engine
{
    public class ParticleEffectBase : EffectBase
    {
        protected override void OnSpawn()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.Clear();
                ps.Play();
            }
        }
    }
}
