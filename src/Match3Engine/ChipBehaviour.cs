/*
 * Base of every piece that sits on the board as a chip (berries, bombs, rainbows, caps, grounds...).
 * It lives on the same object as the Chip, is handed out by a UnityPool (OnPoolExit and OnPoolEnter
 * may be overridden) and gives itself back with Despawn; a piece that no pool made is destroyed
 * instead. matching is raised while the piece plays its destruction, and the session waits for it.
 */
using UnityEngine;

namespace Match3Engine
{
    public abstract class ChipBehaviour : MonoBehaviour, IUnityPoolable
    {
        [System.NonSerialized]
        public bool matching;

        public virtual void OnPoolEnter()
        {
            Chip chip = GetChip();
            if (chip != null)
            {
                chip.ResetState();
            }
        }

        public virtual void OnPoolExit()
        {
            Chip chip = GetChip();
            if (chip != null)
            {
                chip.ResetState();
            }
        }

        public virtual Chip GetChip()
        {
            return GetComponent<Chip>();
        }

        /// <summary>Leaves the slot and goes back to the pool, or is destroyed if no pool made it.</summary>
        public void Despawn()
        {
            matching = false;
            Chip chip = GetChip();
            if (chip != null)
            {
                chip.ParentRemove();
            }
            if (!UnityPool.Release(this))
            {
                Destroy(gameObject);
            }
        }
    }
}
