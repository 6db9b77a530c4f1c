/*
 * The pooled lightning a rainbow sends to each chip it takes: Strike stretches it from one point
 * to another and it goes back to its pool after lifetime seconds.
 */
using UnityEngine;

namespace Match3Engine
{
    public class SmoothLightning : MonoBehaviour, IUnityPoolable
    {
        public float lifetime = 0.4f;

        [System.NonSerialized]
        public Vector3 from;
        [System.NonSerialized]
        public Vector3 to;

        public void Strike(Vector3 start, Vector3 end)
        {
            from = start;
            to = end;
            transform.SetParent(null, false);
            transform.position = (start + end) / 2f;
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dy, dx) * Mathf.Rad2Deg);
            transform.localScale = new Vector3(Mathf.Sqrt(dx * dx + dy * dy), 1f, 1f);
            Invoke("Despawn", lifetime);
        }

        public void OnPoolEnter()
        {
            CancelInvoke("Despawn");
        }

        public void OnPoolExit()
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
    }
}
