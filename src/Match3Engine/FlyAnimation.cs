/*
 * Flies its object to a point along an arc: FlyTo starts the flight and returns its duration,
 * which grows with the distance and shrinks with speed (arc is the height of the curve). At the
 * end the object's effect, if it has one, goes back to its pool.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
    public class FlyAnimation : MonoBehaviour
    {
        /// <summary>Distance covered per second at speed 1.</summary>
        public float unitsPerSecond = 10f;

        public float FlyTo(Vector3 target, float speed, float arc)
        {
            Vector3 start = transform.position;
            float distance = Vector3.Distance(start, target);
            float duration = Mathf.Max(0.2f, distance / (unitsPerSecond * Mathf.Max(0.01f, speed)));
            StopAllCoroutines();
            StartCoroutine(FlyRoutine(start, target, duration, arc));
            return duration;
        }

        private IEnumerator FlyRoutine(Vector3 start, Vector3 target, float duration, float arc)
        {
            float t = 0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                float k = Mathf.Clamp01(t / duration);
                Vector3 p = Vector3.Lerp(start, target, k);
                p.y += arc * 4f * k * (1f - k);
                transform.position = p;
                yield return null;
            }
            transform.position = target;
            EffectBase effect = GetComponent<EffectBase>();
            if (effect != null)
            {
                effect.Despawn();
            }
        }
    }
}
