/*
 * Maps a level's XML layout onto objects for XmlSerializer: a root element wraps one Level element
 * whose attributes, child elements and wrapped lists fill FieldData's fields. The width, height
 * and chipCount properties and GetCell then read directly from the loaded arrays.
 */
using System;
using System.Xml.Serialization;

namespace Match3Level {
    /// <summary>
    /// The document element must be named root and hold the Level child that is read into
    /// levelData.
    /// </summary>
    [XmlRoot("root")]
    public class LevelData {
        public const String BOX_EMPTY = "BOX_EMPTY";
        public const String BOX_WITH_CHIP = "BOX_WITH_CHIP";
        public const String BOX_WITH_FIRECRACKER = "BOX_WITH_FIRECRACKER";
        public const String BOX_WITH_BOMB = "BOX_WITH_BOMB";
        public const String BOX_WITH_LIGHTNING = "BOX_WITH_LIGHTNING";
        public const String BOX_WITH_FREE_MOVES = "BOX_WITH_FREE_MOVES";

        public const String GROUND_EMPTY = "GROUND_EMPTY";
        public const String GROUND_WITH_BOMB = "GROUND_WITH_BOMB";
        public const String GROUND_WITH_DIAMONDS = "GROUND_WITH_DIAMONDS";
        public const String GROUND_WITH_DOUBLE_DIAMONDS = "GROUND_WITH_DOUBLE_DIAMONDS";
        public const String GROUND_WITH_STONES = "GROUND_WITH_STONES";
        public const String GROUND_WITH_STONES_AND_DIAMONDS = "GROUND_WITH_STONES_AND_DIAMONDS";
        public const String GROUND_WITH_STONES_AND_DOUBLE_DIAMONDS = "GROUND_WITH_STONES_AND_DOUBLE_DIAMONDS";

        public const String STONE_EMPTY = "STONE_EMPTY";

        [XmlElement("Level")]
        public FieldData levelData;
    }

    public class FieldData {
        /// <summary>
        /// LevelId and fixedTasks have no XmlAttribute, so they are read from child elements of
        /// those names; fixedTasks stays false when its element is absent.
        /// </summary>
        public string LevelId;
        public bool fixedTasks = false;
        
        /// <summary>
        /// These values are read from attributes on Level, and a missing attribute leaves the value
        /// at 0.
        /// </summary>
        [XmlAttribute("silverCoinFallingTime")]
        public float silverCoinFallingTime;
        [XmlAttribute("goldCoinFallingTime")]
        public float goldCoinFallingTime;

        [XmlAttribute("background")]
        public String background;
        
        /// <summary>
        /// Each Line element sits directly under Level, while ChipSet below is a wrapper element
        /// holding chip items.
        /// </summary>
        [XmlElement("Line")]
        public LineData[] lines;
        [XmlArray("ChipSet")]
        [XmlArrayItem("chip")]
        public Chip[] chipSet;
        [XmlElement("CarryChips")]
        public CarryChips carryChips;
        [XmlElement("TrashChips")]
        public TrashChips trashChips;
        [XmlElement("CollectChip1")]
        public CollectChipTask1 collectChip1;
        [XmlElement("CollectChip2")]
        public CollectChipTask2 collectChip2;
        [XmlElement("CollectChip3")]
        public CollectChipTask3 collectChip3;
        [XmlElement("JellyfishOptions")]
        public JellyfishOptions jellyfishOptions;
        [XmlElement("WhirlpoolOptions")]
        public WhirlpoolOptions whirlpoolOptions;
        [XmlElement("Plague")]
        public Plague plague;
        [XmlElement("HelpBonusChips")]
        public HelpBonusChips helpBonusChips;
        [XmlArray("Treasures")]
        [XmlArrayItem("treasure")]
        public Treasure[] treasures;
        [XmlArray("LawnMowers")]
        [XmlArrayItem("LawnMower")]
        public LawnMower[] lawnMowers;
        
        /// <summary>
        /// Width comes from the first line only, so lines must hold at least one entry, and all
        /// rows are taken to be as long as the first.
        /// </summary>
        public int width { get { return lines[0].Count; } }
        public int height { get { return lines.Length; } }
        public int chipCount { get { return chipSet.Length; } }
        /// <summary>
        /// The row is indexed first: GetCell(2, 0) returns the third cell of the first line.
        /// </summary>
        public CellData GetCell(int x, int y) { return lines[y].cells[x]; }
    }
}
