/*
 * A plain colour chip (colour id 0-5, one pool per colour). Destroyed by a match or a blast, it
 * plays its colour's crush effect, reports its colour to the level logic, leaves the slot and goes
 * back to its pool after a short crush animation.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class Berry : ChipBehaviour
    {
        void ClearChipFunction()
        {
            Chip chip = GetChip();
            matching = true;
            chip.animation.Play("Destroy");
            AudioAssistant.Shot("ChipCrush");
            PoolManager pools = PoolManager.Instance;
            if (pools != null && chip.id >= 0 && chip.id < pools.BerryCrushEffect_Pools.Count)
            {
                ParticleEffectBase effect = pools.BerryCrushEffect_Pools[chip.id].GetObject();
                if (effect != null)
                {
                    effect.Spawn(null, transform.position);
                }
            }
            if (SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData
                {
                    id = chip.id, item = transform, bornPos = transform.position,
                    objGenerator = () => PoolManager.Instance.CollectChip_Pool.GetObject().Spawn(null, transform.position).gameObject
                });
            }
            chip.ParentRemove();
            StartCoroutine(DespawnRoutine());
        }

        private IEnumerator DespawnRoutine()
        {
            yield return new WaitForSeconds(0.2f);
            Despawn();
        }
    }
}
