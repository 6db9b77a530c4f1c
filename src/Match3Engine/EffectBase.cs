/*
 * A pooled visual effect. Spawn places it (under parent, or at the scene root for null) at a world
 * position and, when lifetime is above 0, gives it back to its pool after lifetime seconds; Despawn
 * gives it back at once (or destroys it if no pool made it). As an IPainter it tints its sprites
 * with the colour of a chip colour id.
 */
using UnityEngine;

namespace Match3Engine
{
    public class EffectBase : MonoBehaviour, IUnityPoolable, IPainter
    {
        /// <summary>Seconds until the effect goes back by itself; 0 keeps it until Despawn.</summary>
        public float lifetime = 1f;

        public EffectBase Spawn(Transform parent, Vector3 position)
        {
            transform.SetParent(parent, false);
            transform.position = position;
            gameObject.SetActive(true);
            OnSpawn();
            CancelInvoke("Despawn");
            if (lifetime > 0f)
            {
                Invoke("Despawn", lifetime);
            }
            return this;
        }

        protected virtual void OnSpawn()
        {
        }

        public virtual void OnPoolEnter()
        {
            CancelInvoke("Despawn");
        }

        public virtual void OnPoolExit()
        {
        }

        public void Despawn()
        {
            CancelInvoke("Despawn");
            if (!UnityPool.Release(this))
            {
                Destroy(gameObject);
            }
        }

        public void SetColor(int colorId)
        {
            Color c = Constants.GetChipColor(colorId);
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
            {
                sr.color = c;
            }
        }
    }
}
