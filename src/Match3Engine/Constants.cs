/*
 * Fixed values of the board: the number of chip colours, the goal ids the pieces report, the
 * bomb explosion sounds by radius, the localisation keys of the goals by goal id (sheet Match3)
 * and the colours of the chip colour ids.
 */
using UnityEngine;

namespace Match3Engine
{
    public static class Constants
    {
        public const int CHIP_COLORS = 6;

        public const int COLLECT_JAM_ID = 8;
        public const int COLLECT_GNOME_ID = 11;
        public const int COLLECT_DIAMOND_ID = 12;
        public const int COLLECT_LIZARD_ID = 15;
        public const int COLLECT_HONEY_ID = 16;
        public const int COLLECT_BLOCK_ID = 17;

        public static readonly string[] BombCrushSounds = { "BombCrush0", "BombCrush1", "BombCrush2", "BombCrush3" };

        /// <summary>Localisation key of each goal id: "CollectBerry" + id.</summary>
        public static readonly string[] COLLECT_BERRY_LOC = BuildCollectKeys(26);

        private static readonly Color[] _chipColors =
        {
            new Color(0.9f, 0.15f, 0.2f, 1f),
            new Color(1f, 0.6f, 0.1f, 1f),
            new Color(1f, 0.9f, 0.2f, 1f),
            new Color(0.3f, 0.8f, 0.25f, 1f),
            new Color(0.25f, 0.5f, 0.95f, 1f),
            new Color(0.6f, 0.3f, 0.85f, 1f)
        };

        public static Color GetChipColor(int colorId)
        {
            return colorId >= 0 && colorId < _chipColors.Length ? _chipColors[colorId] : Color.white;
        }

        private static string[] BuildCollectKeys(int count)
        {
            var keys = new string[count];
            for (int i = 0; i < count; i++)
            {
                keys[i] = "CollectBerry" + i;
            }
            return keys;
        }
    }
}
