/*
 * Board animation: the swap rule a tutorial may set (SwapChecker: a swap of two chips is refused
 * unless it answers true; null allows every swap) and the blast push that shakes the chips around
 * an explosion and settles them back in their slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class AnimationAssistant : MonoBehaviour
    {
        public static AnimationAssistant main;

        public Func<Chip, Chip, bool> SwapChecker;

        void Awake()
        {
            main = this;
        }

        void OnDestroy()
        {
            if (main == this)
            {
                main = null;
            }
        }

        public bool CanSwap(Chip a, Chip b)
        {
            return SwapChecker == null || SwapChecker(a, b);
        }

        /// <summary>Pushes the chips within radius of center away from it (less the farther they are) for duration seconds.</summary>
        public void Explode(Vector3 center, float radius, float force, float duration)
        {
            if (FieldAssistant.main == null || radius <= 0f)
            {
                return;
            }
            var pushed = new List<Chip>();
            foreach (Chip chip in FieldAssistant.main.allChips)
            {
                Vector3 d = chip.transform.position - center;
                d.z = 0f;
                float distance = Mathf.Sqrt(d.x * d.x + d.y * d.y);
                if (distance <= 0.01f || distance > radius)
                {
                    continue;
                }
                chip.transform.localPosition = d / distance * (force * 0.01f * (1f - distance / radius));
                pushed.Add(chip);
            }
            StartCoroutine(SettleRoutine(pushed, duration));
        }

        private IEnumerator SettleRoutine(List<Chip> chips, float duration)
        {
            yield return new WaitForSeconds(duration);
            foreach (Chip chip in chips)
            {
                if (chip != null && chip.parentSlot != null)
                {
                    chip.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
}
