/*
 * The chip colours a level uses, each with its weight (the level's ChipSet list). New chips take a
 * colour drawn by weight; with no list every colour is equally likely.
 */
using System;
using System.Collections.Generic;

namespace Match3Engine
{
    public static class ChipSet
    {
        private static readonly List<int> _ids = new List<int>();
        private static readonly List<int> _weights = new List<int>();

        public static void Clear()
        {
            _ids.Clear();
            _weights.Clear();
        }

        public static void AddChip(int id, int probability)
        {
            _ids.Add(id);
            _weights.Add(Math.Max(0, probability));
        }

        /// <summary>A colour by weight among those that pass allowed (any colour if none passes).</summary>
        public static int GetRandomChipId(Func<int, bool> allowed = null)
        {
            var ids = new List<int>();
            var weights = new List<int>();
            if (_ids.Count == 0)
            {
                for (int i = 0; i < Constants.CHIP_COLORS; i++)
                {
                    ids.Add(i);
                    weights.Add(1);
                }
            }
            else
            {
                ids.AddRange(_ids);
                weights.AddRange(_weights);
            }
            int total = 0;
            for (int i = 0; i < ids.Count; i++)
            {
                if (allowed != null && !allowed(ids[i]))
                {
                    weights[i] = 0;
                }
                total += weights[i];
            }
            if (total <= 0)
            {
                return allowed != null ? GetRandomChipId() : ids[UnityEngine.Random.Range(0, ids.Count)];
            }
            int r = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < ids.Count; i++)
            {
                r -= weights[i];
                if (r < 0)
                {
                    return ids[i];
                }
            }
            return ids[ids.Count - 1];
        }
    }
}
