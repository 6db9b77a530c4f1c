/*
 * Base of the blocks that sit on a slot over (or instead of) a chip: boxes, locks, stones. A block
 * has a level (hits left); a colour block (color >= 0) is hurt only by matches of its colour and by
 * explosions and boosters; a persistant block is never broken. When its level reaches 0 it leaves
 * the slot, plays its crush effect and reports itself to the level logic. Blocks are kept in the
 * field's item cache while they exist.
 */
using UnityEngine;

namespace Match3Engine
{
    public abstract class Block : MonoBehaviour
    {
        public int color = -1;
        public bool persistant;
        public int level = 1;

        public Slot slot { get; set; }

        /// <summary>True for blocks that keep a chip inside (locks); false for blocks that take the whole slot.</summary>
        public virtual bool HoldsChip
        {
            get { return false; }
        }

        protected virtual void Awake()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.CacheItem(this);
            }
        }

        protected virtual void OnDestroy()
        {
            if (FieldAssistant.main != null)
            {
                FieldAssistant.main.RemoveCachedItem(this);
            }
        }

        /// <summary>A hit by a match of colorId, or by an explosion or booster (-1).</summary>
        public virtual void Hit(int colorId)
        {
            if (persistant || level <= 0)
            {
                return;
            }
            if (color >= 0 && colorId >= 0 && colorId != color)
            {
                return;
            }
            level--;
            if (level <= 0)
            {
                Crush();
            }
        }

        protected virtual void Crush()
        {
            if (slot != null && slot.block == this)
            {
                slot.block = null;
            }
            ParticleEffectBase effect = CrushEffect();
            if (effect != null)
            {
                effect.Spawn(null, transform.position);
            }
            if (color >= 0 && SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData { id = Constants.COLLECT_BLOCK_ID, item = transform, bornPos = transform.position });
            }
            Destroy(gameObject);
        }

        /// <summary>An effect from the block's crush pool, or from the plain block pool while that one is not made.</summary>
        private ParticleEffectBase CrushEffect()
        {
            PoolManager pools = PoolManager.Instance;
            if (pools == null)
            {
                return null;
            }
            UnityPool<ParticleEffectBase> pool = CrushEffectPool(pools) ?? pools.BlockCrushEffect_Pool;
            return pool != null ? pool.GetObject() : null;
        }

        protected virtual UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return pools.BlockCrushEffect_Pool;
        }
    }
}
