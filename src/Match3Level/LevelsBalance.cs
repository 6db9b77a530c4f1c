/*
 * XML models for level balance and per-cell board data. Each field maps to an XML attribute or
 * element through XmlSerializer. Attributes missing from the file keep the field initializers, for
 * example color -1 or timeLimit 0. Fields without an initializer keep the type default.
 */
using System.Xml.Serialization;

namespace Match3Level
{
    /// <summary>
    /// The XML has a "root" element holding a "LevelData" wrapper with one "levelBalance" element
    /// per entry.
    /// </summary>
    [XmlRoot("root")]
    public class LevelsBalance
    {
        [XmlArray("LevelData")]
        [XmlArrayItem("levelBalance")]
        public LevelBalance[] levels;
    }
    
    public class LevelBalance
    {
        [XmlAttribute("TO_LIGHTNING_ENOUGH")] public int toLightningEnough = 0;
        [XmlAttribute("cellColorSeed")] public int cellColorSeed = 0;
        [XmlAttribute("displayedBoost1")] public string displayedBoost1;
        [XmlAttribute("displayedBoost2")] public string displayedBoost2;
        [XmlAttribute("displayedBoost3")] public string displayedBoost3;
        [XmlAttribute("levelId")] public string levelId;
        [XmlAttribute("levelReward")] public int levelReward;
        [XmlAttribute("movesLimit")] public int movesLimit;
        [XmlAttribute("timeLimit")] public int timeLimit = 0;
    }
    
    public class CellData
    {
        [XmlAttribute("exists")] public bool exists = false;
        [XmlAttribute("isBornPoint")] public bool isBornPoint;
        [XmlAttribute("isExitPoint")] public bool isExitPoint;
        [XmlAttribute("isChipsFountain")] public bool isChipsFountain;
        /// <summary>
        /// -1 is the default here and in boxColor when the attribute is absent, unlike the 0
        /// defaults elsewhere.
        /// </summary>
        [XmlAttribute("color")] public int color = -1;
        [XmlAttribute("locks")] public int locks = 0;
        [XmlAttribute("box")] public string box;
        [XmlAttribute("box_level")] public int boxLevel = 0;
        [XmlAttribute("box_color")] public int boxColor = -1;
        [XmlAttribute("ice")] public int ice = 0;
        [XmlAttribute("count_fm")] public int countFreeMoves = 0;
        [XmlAttribute("wall_left")] public bool wallLeft;
        [XmlAttribute("wall_right")] public bool wallRight;
        [XmlAttribute("wall_top")] public bool wallTop;
        [XmlAttribute("wall_bottom")] public bool wallBottom;
        [XmlAttribute("conveyer_idx")] public int conveyerIdx;
        [XmlAttribute("conveyer_step")] public int conveyerStep = 0;
        [XmlAttribute("conveer_is_tile")] public bool conveerIsTile = false;
        [XmlAttribute("portal_idx")] public int portalIdx = 0;
        [XmlAttribute("ground")] public string ground;
        [XmlAttribute("stone")] public string stone;
        [XmlAttribute("tunerGround")] public int tunerGround = 0;
        [XmlAttribute("isWater")] public bool isWater = false;
        [XmlAttribute("passable")] public bool passable;
        [XmlAttribute("exploidType")] public int exploidType = 0;
        [XmlAttribute("coral")] public int coral = 0;
        [XmlAttribute("isCow")] public int isCow = 0;
        [XmlAttribute("isMole")] public bool isMole = false;
        [XmlAttribute("moleType")] public int moleType = 0;
        [XmlAttribute("climber_color")] public int climberColor = 0;
        [XmlAttribute("climber_born_point")] public bool climberBornPoint = false;
        [XmlAttribute("climber_plus")] public bool climberPlus = false;
        [XmlAttribute("help_bonus_color")] public int helpBonusColor = 0;
    }

    public class LineData
    {
        /// <summary>
        /// Repeated "Cell" elements sit directly under the line with no wrapper. The empty-array
        /// initializer means Count is 0 rather than throwing on a new LineData.
        /// </summary>
        [XmlElement("Cell")]
        public CellData[] cells = new CellData[0];

        /// <summary>
        /// The indexer reads and writes cells directly, so an index outside 0 to Count - 1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public CellData this[int index]
        {
            get { return cells[index]; }
            set { cells[index] = value; }
        }
        
        public int Count
        {
            get { return cells.Length; }
        }
    }
    
    public class Chip
    {
        [XmlAttribute("number")]
        public int number = 0;
        [XmlAttribute("probability")]
        public int probability = 0;
    }
    
    /// <summary>
    /// The three task classes differ only in their attribute names, ending in 1, 2 or 3, so each
    /// reads its own pair of attributes.
    /// </summary>
    public class CollectChipTask1
    {
        [XmlAttribute("CollectChipColor1")]
        public int colorId;
        [XmlAttribute("CollectChipCount1")]
        public int count = 0;
    }
    
    public class CollectChipTask2
    {
        [XmlAttribute("CollectChipColor2")]
        public int colorId;
        [XmlAttribute("CollectChipCount2")]
        public int count = 0;
    }
    
    public class CollectChipTask3
    {
        [XmlAttribute("CollectChipColor3")]
        public int colorId;
        [XmlAttribute("CollectChipCount3")]
        public int count = 0;
    }
    
    public class CarryChips
    {
        [XmlAttribute("chance")]
        public int chance = 0;
        [XmlAttribute("max")]
        public int max;
        [XmlAttribute("total")]
        public int total;
    }

    public class TrashChips
    {
        [XmlAttribute("chance")]
        public int chance = 0;
        [XmlAttribute("max")]
        public int max;
        [XmlAttribute("level")]
        public int level = 0;
    }
    
    public class JellyfishOptions
    {
        [XmlAttribute("born_moves_count")]
        public int bornMovesCount = 0;
        [XmlAttribute("re_born_moves_count")]
        public int rebornMovesCount = 0;
        [XmlAttribute("squid_level_target")]
        public int squidLevelTarget = 0;
        [XmlAttribute("max_on_field")]
        public int maxOnField = 0;
    }

    public class WhirlpoolOptions
    {
        [XmlAttribute("moves_to_rotation")]
        public int movesToRotation = 0;
        [XmlAttribute("step_size")]
        public int stepSize = 0;
    }
    
    public class HelpBonusChips
    {
        [XmlAttribute("chance")]
        public int chance = 0;
        [XmlAttribute("max")]
        public int max;
    }
    
    public class LawnMower
    {
        [XmlAttribute("x")] public int xPos;
        [XmlAttribute("y")] public int yPos;
        [XmlAttribute("color")] public int color;
        /// <summary>
        /// The XML name differs from the field name: activationCharge fills charge, and
        /// orientDegrees fills angle.
        /// </summary>
        [XmlAttribute("activationCharge")] public int charge;
        [XmlAttribute("orientDegrees")] public int angle;
    }

    public class Areal
    {
        [XmlAttribute("x")] public int x;
        [XmlAttribute("y")] public int y;
    }

    public class Treasure
    {
        [XmlAttribute("x")] public int x;
        [XmlAttribute("y")] public int y;
        [XmlAttribute("type")] public int type;
        /// <summary>
        /// Each "areal" child element becomes one entry, holding the x and y attributes read by
        /// Areal.
        /// </summary>
        [XmlElement("areal")] public Areal[] areals;
    }

    /// <summary>
    /// With no members, Plague serializes as an empty element.
    /// </summary>
    public class Plague
    {
        
    }
}
