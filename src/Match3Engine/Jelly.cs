/*
 * Jelly under the chip of a slot (cell attribute ice, the number of layers): each match in the
 * slot, explosion or booster hit takes one layer; the last one leaves the slot. Gnomes wait under
 * jelly.
 */
using UnityEngine;

namespace Match3Engine
{
    public class Jelly : MonoBehaviour
    {
        public int level = 1;

        public Slot slot { get; set; }

        public void Hit()
        {
            if (level <= 0)
            {
                return;
            }
            level--;
            if (level > 0)
            {
                return;
            }
            if (slot != null && slot.jelly == this)
            {
                slot.jelly = null;
            }
            if (PoolManager.Instance != null && PoolManager.Instance.IceCrushEffect_Pool != null)
            {
                ParticleEffectBase effect = PoolManager.Instance.IceCrushEffect_Pool.GetObject();
                if (effect != null)
                {
                    effect.Spawn(null, transform.position);
                }
            }
            Destroy(gameObject);
        }
    }
}
