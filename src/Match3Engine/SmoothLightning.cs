/*
 * The pooled lightning a rainbow sends to each chip it takes: Strike stretches it from one point
 * to another and, as an EffectBase, it goes back to its pool after lifetime seconds.
 */
using UnityEngine;

namespace Match3Engine
{
    public class SmoothLightning : EffectBase
    {
        public void Strike(Vector3 start, Vector3 end)
        {
            Spawn(null, (start + end) / 2f);
            float dx = end.x - start.x;
            float dy = end.y - start.y;
            transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dy, dx) * Mathf.Rad2Deg);
            transform.localScale = new Vector3(Mathf.Sqrt(dx * dx + dy * dy), 1f, 1f);
        }
    }
}
