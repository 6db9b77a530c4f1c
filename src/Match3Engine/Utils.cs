/*
 * Small board helpers: the four straight sides, a random pick of list elements that pass a filter,
 * and a coroutine that waits until a condition has held for a while.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public static class Utils
    {
        public static readonly Side[] straightSides = { Side.Top, Side.Bottom, Side.Right, Side.Left };

        /// <summary>Up to count different elements of src that pass filter, in random order (empty if none).</summary>
        public static List<T> GetRandomElements<T>(List<T> src, Func<T, bool> filter, int count)
        {
            var pool = new List<T>();
            foreach (T item in src)
            {
                if (filter == null || filter(item))
                {
                    pool.Add(item);
                }
            }
            var result = new List<T>();
            while (result.Count < count && pool.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, pool.Count);
                result.Add(pool[i]);
                pool.RemoveAt(i);
            }
            return result;
        }

        /// <summary>Ends once condition has held without a break for delay seconds.</summary>
        public static IEnumerator WaitFor(Func<bool> condition, float delay)
        {
            float since = -1f;
            while (true)
            {
                if (condition())
                {
                    if (since < 0f)
                    {
                        since = Time.time;
                    }
                    if (Time.time - since >= delay)
                    {
                        yield break;
                    }
                }
                else
                {
                    since = -1f;
                }
                yield return null;
            }
        }
    }
}
