/*
 * Turns a level number into a playable board. GetFieldData parses the level's XML settings asset,
 * and once the shared balance asset, into FieldData, and keeps the last result in currFieldData.
 * CreateLevel and LoadLevel then build the field, fill ChipSet with piece probabilities and start
 * the session. GetLevelTasks reads the same FieldData to produce a localized goal list. A sequence
 * mode, set up through SetLevelSequence, maps positions in a fixed run onto _levelSequence entries
 * and opens the SeqLevelTasks window instead of loading directly. All state is static, and
 * FixLevelTasks runs on every path before goals are read.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Match3Level;

namespace Match3Engine
{
    public class LevelLoadController : MonoSingleton<LevelLoadController>
    {
        /// <summary>
        /// When set, Start picks and loads a level on its own; otherwise a caller must use
        /// LoadLevel or the sequence methods.
        /// </summary>
        public bool AutoLoad = false;
        public int[] debugLevelSequence = null;

        /// <summary>
        /// Most recently parsed level; GetFieldData hands back this same object when the requested
        /// LevelId matches, so every caller shares and mutates one instance.
        /// </summary>
        public static FieldData currFieldData = null;
        /// <summary>
        /// Balance entry whose levelId matches currFieldData, or null when none matches.
        /// </summary>
        public static LevelBalance currLevelBalance = null;

        static LevelSequenceMod _sequenceMode = LevelSequenceMod.None;
        /// <summary>
        /// Holds only the tail of the run: with CurrSequenceLength 10 and four entries, positions 7
        /// to 10 map to indices 0 to 3.
        /// </summary>
        static int[] _levelSequence = null;
        static LevelsBalance _levelsBalance;

        public static LevelSequenceMod SequenceMode { get { return _sequenceMode; } }
        public static int CurrSequenceNum { get; private set; }
        public static int CurrSequenceLength { get; private set; }
        public static int LoadedLevelNum { get; private set; }

        void Start()
        {
            if (AutoLoad)
            {
                // In sequence mode the first position is opened through the SeqLevelTasks window;
                // otherwise GameController supplies the number and the task panel is shown right
                // after loading.
                int level = 1;
                if (SequenceMode != LevelSequenceMod.None &&
                    _levelSequence != null &&
                    _levelSequence.Length > 0)
                {
                    LoadLevelFromSequence(GetSeqFirstLevelNum());
                }
                else
                {
                    level = GameController.Instance.GetMatch3Level();
                    LoadLevel(level);
                    HUDController.ShowTaskPanel(level, GetLevelTasks(level), .3f);
                }
            }
        }
        
        /// <summary>
        /// Statics outlive this instance, so the mode and sequence counters are reset here;
        /// _levelSequence and LoadedLevelNum keep their values.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            CurrSequenceNum = 0;
            CurrSequenceLength = 0;
            _sequenceMode = LevelSequenceMod.None;
        }

        #region LEVEL SEQUENCE MODE

        /// <summary>
        /// The mode is stored before the early return, so passing None switches sequence handling
        /// off. seqLenght is the full run length and may exceed sequence.Length; for example,
        /// length 10 with four entries starts at position 7.
        /// </summary>
        public static void SetLevelSequence(LevelSequenceMod mod, int[] sequence, int seqLenght)
        {
            _sequenceMode = mod;

            if (mod == LevelSequenceMod.None || sequence.Length == 0) return;

            _levelSequence = sequence;
            CurrSequenceLength = seqLenght;
            CurrSequenceNum = GetSeqFirstLevelNum();
        }

        public static bool IsSequenceComplete()
        {
            if (SequenceMode == LevelSequenceMod.None) return false;

            // Becomes true as soon as the last position is current, e.g. position 10 of 10, not
            // only after it is played.
            return CurrSequenceNum >= CurrSequenceLength;
        }

        public static bool LoadNextLevelFromSequence()
        {
            // Returns false past the end, because LoadLevelFromSequence rejects positions above
            // CurrSequenceLength.
            return LoadLevelFromSequence(CurrSequenceNum + 1);
        }

        public static bool RestartLevelSequence()
        {
            return LoadLevelFromSequence(GetSeqFirstLevelNum());
        }

        public static int GetSeqFirstLevelNum()
        {
            // Positions before the stored tail count as already played: 10 minus 4 plus 1 gives 7.
            return CurrSequenceLength - _levelSequence.Length + 1;
        }

        public static bool LoadLevelFromSequence(int position)
        {
            // Positions are 1-based. The index below subtracts the untracked head of the run, so
            // position 9 with length 10 and four entries reads _levelSequence[9 - 1 - 6], which is
            // index 2.
            if (SequenceMode != LevelSequenceMod.None && position > 0 && position <= CurrSequenceLength)
            {
                CurrSequenceNum = position;
                LoadedLevelNum = _levelSequence[CurrSequenceNum-1 - (CurrSequenceLength - _levelSequence.Length)];
                // No board is built here; only the window opens, and LoadCurrLevel later builds
                // whatever LoadedLevelNum holds.
                UISeqLevelTasksWindow win = UIMainController.Instance.GetWindow<UISeqLevelTasksWindow>("SeqLevelTasks");
                win.OpenWindow();
                return true;
            }

            return false;
        }

        public static void LoadCurrLevel()
        {
            LoadLevel(LoadedLevelNum);
        }
        #endregion

        public static void LoadLevel(int levelNum)
        {
            // Recorded before building so that GetCurrLevelTasks and LoadCurrLevel refer to this
            // level.
            LoadedLevelNum = levelNum;
            // GetFieldData returns null when the level asset is missing, and CreateLevel then
            // leaves the field untouched.
            CreateLevel(GetFieldData(levelNum));

            SessionAssistant.main.StartSession(levelNum);
        }

        public static void CreateLevel(FieldData fieldData)
        {
            if (fieldData == null) return;

            // Collect-task colour ids are remapped before the field is built from them; the flag
            // inside makes repeat calls harmless.
            FixLevelTasks(fieldData);

            Field field = new Field(fieldData.width, fieldData.height);
            
            // Cleared so that piece weights from the previous level don't carry over; each chip of
            // this level then adds its own number and probability.
            ChipSet.Clear();
            foreach (Match3Level.Chip chip in fieldData.chipSet)
                ChipSet.AddChip(chip.number, chip.probability);

            FieldAssistant.main.CreateField(field, fieldData);
        }

        public static Dictionary<string, KeyValuePair<int,int>> GetCurrLevelTasks()
        {
            return GetLevelTasks(LoadedLevelNum);
        }

        /// <summary>
        /// Maps each localized goal text to a pair of task id and target count. A missing level
        /// gives an empty dictionary, while a level with no goals gives null, so callers see two
        /// different empty results.
        /// </summary>
        public static Dictionary<string, KeyValuePair<int,int>> GetLevelTasks(int levelNum)
        {
            FieldData fd = GetFieldData(levelNum);

            Dictionary<string, KeyValuePair<int, int>> levelTasks = new Dictionary<string, KeyValuePair<int, int>>();

            if (fd == null) return levelTasks;

            FixLevelTasks(fd);

            if (fd.treasures != null && fd.treasures.Length > 0)
                levelTasks.Add(LocalizationUtils.GetPluralized("CollectGnome", "Match3", fd.treasures.Length), new KeyValuePair<int,int>(Constants.COLLECT_GNOME_ID, fd.treasures.Length));

            if (fd.carryChips != null)
                levelTasks.Add(LocalizationUtils.GetPluralized("CollectJam", "Match3", fd.carryChips.total), new KeyValuePair<int,int>(Constants.COLLECT_JAM_ID, fd.carryChips.total));

            if (fd.collectChip1 != null)
                levelTasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_BERRY_LOC[fd.collectChip1.colorId], "Match3", fd.collectChip1.count), new KeyValuePair<int, int>(fd.collectChip1.colorId, fd.collectChip1.count));
                
            if (fd.collectChip2 != null)
                levelTasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_BERRY_LOC[fd.collectChip2.colorId], "Match3", fd.collectChip2.count), new KeyValuePair<int, int>(fd.collectChip2.colorId, fd.collectChip2.count));
                
            if (fd.collectChip3 != null)
                levelTasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_BERRY_LOC[fd.collectChip3.colorId], "Match3", fd.collectChip3.count), new KeyValuePair<int, int>(fd.collectChip3.colorId, fd.collectChip3.count));

            // Honey clearing has no count, so its target is stored as 0.
            if (fd.plague != null)
                levelTasks.Add(Language.Get("ClearHoney", "Match3"), new KeyValuePair<int, int>(Constants.COLLECT_HONEY_ID, 0));

            if (fd.jellyfishOptions != null)
                levelTasks.Add(LocalizationUtils.GetPluralized("CollectLizards", "Match3", fd.jellyfishOptions.squidLevelTarget), new KeyValuePair<int, int>(Constants.COLLECT_LIZARD_ID, fd.jellyfishOptions.squidLevelTarget));

            // Diamond goals aren't stored as a task; they are counted from cells whose ground text
            // contains DIAMONDS, as a case-sensitive substring.
            int diamondCount = 0;
            foreach (LineData line in fd.lines)
            {
                foreach (CellData cell in line.cells)
                {
                    if (!string.IsNullOrEmpty(cell.ground) && cell.ground.IndexOf("DIAMONDS") != -1)
                        diamondCount++;
                }
            }
            if (diamondCount > 0)
                levelTasks.Add(LocalizationUtils.GetPluralized(Constants.COLLECT_BERRY_LOC[Constants.COLLECT_DIAMOND_ID], "Match3", diamondCount), new KeyValuePair<int,int>(Constants.COLLECT_DIAMOND_ID, diamondCount));

            return levelTasks.Count > 0 ? levelTasks : null;
        }

        /// <summary>
        /// Remaps the colorId of the three collect tasks once per FieldData. The fixedTasks flag
        /// matters because GetFieldData returns the cached object: without it, a second call would
        /// turn 16 into 13 and then into 25.
        /// </summary>
        public static void FixLevelTasks(FieldData fieldData)
        {
            if (fieldData == null) return;

            if (!fieldData.fixedTasks)
            {
                // The else-if chain changes an id at most once per pass, so 16 becomes 13 without
                // also going on to 25 in the same call; ids not listed stay as they are.
                if (fieldData.collectChip1 != null)
                {
                    if (fieldData.collectChip1.colorId == 16)
                        fieldData.collectChip1.colorId = 13;
                    else if (fieldData.collectChip1.colorId == 13)
                        fieldData.collectChip1.colorId = 25;
                    else if (fieldData.collectChip1.colorId == 9)
                        fieldData.collectChip1.colorId = 21;
                    else if (fieldData.collectChip1.colorId == 10)
                        fieldData.collectChip1.colorId = 22;
                    else if (fieldData.collectChip1.colorId == 11)
                        fieldData.collectChip1.colorId = 23;
                    else if (fieldData.collectChip1.colorId == 12)
                        fieldData.collectChip1.colorId = 24;
                    else if (fieldData.collectChip1.colorId == 14)
                        fieldData.collectChip1.colorId = 17;
                }

                if (fieldData.collectChip2 != null)
                {
                    if (fieldData.collectChip2.colorId == 16)
                        fieldData.collectChip2.colorId = 13;
                    else if (fieldData.collectChip2.colorId == 13)
                        fieldData.collectChip2.colorId = 25;
                    else if (fieldData.collectChip2.colorId == 9)
                        fieldData.collectChip2.colorId = 21;
                    else if (fieldData.collectChip2.colorId == 10)
                        fieldData.collectChip2.colorId = 22;
                    else if (fieldData.collectChip2.colorId == 11)
                        fieldData.collectChip2.colorId = 23;
                    else if (fieldData.collectChip2.colorId == 12)
                        fieldData.collectChip2.colorId = 24;
                    else if (fieldData.collectChip2.colorId == 14)
                        fieldData.collectChip2.colorId = 17;
                }

                if (fieldData.collectChip3 != null)
                {
                    if (fieldData.collectChip3.colorId == 16)
                        fieldData.collectChip3.colorId = 13;
                    else if (fieldData.collectChip3.colorId == 13)
                        fieldData.collectChip3.colorId = 25;
                    else if (fieldData.collectChip3.colorId == 9)
                        fieldData.collectChip3.colorId = 21;
                    else if (fieldData.collectChip3.colorId == 10)
                        fieldData.collectChip3.colorId = 22;
                    else if (fieldData.collectChip3.colorId == 11)
                        fieldData.collectChip3.colorId = 23;
                    else if (fieldData.collectChip3.colorId == 12)
                        fieldData.collectChip3.colorId = 24;
                    else if (fieldData.collectChip3.colorId == 14)
                        fieldData.collectChip3.colorId = 17;
                }

                fieldData.fixedTasks = true;
            }
        }

        public static FieldData GetFieldData(int levelNum)
        {
            // The balance asset is parsed on first request only and kept afterwards.
            if (_levelsBalance == null)
            {
                TextAsset ta = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, "Levels/Match3Levels");
                if (ta)
                {
                    LevelLoaderXML loader = new LevelLoaderXML(new MemoryStream(ta.bytes));
                    _levelsBalance = loader.Load<LevelsBalance>();
                }
            }
            
            // Zero-pads to at least three digits: 7 gives st007, 123 gives st123, 1234 gives
            // st1234.
            string levelStr = "st"+levelNum.ToString("D3");
            if (currFieldData!=null && currFieldData.LevelId == levelStr) return currFieldData;

            string path = "Levels/" + levelStr;

            TextAsset xmlRes = AssetBundlesLoader.Instance.GetSettingsXMLAsset(null, path);
            if (!xmlRes)
            {
                // A missing asset is logged and yields null, while currFieldData and
                // currLevelBalance keep their previous values.
                Debug.Log("No such resource: " + path);
                return null;
            }
            LevelLoaderXML xmlLoader = new LevelLoaderXML(new MemoryStream(xmlRes.bytes));

            LevelData level = xmlLoader.Load<LevelData>();
            currFieldData = level.levelData;
            currFieldData.LevelId = levelStr;
            // Reset first so that a level without a balance entry ends up null rather than keeping
            // the previous level's entry.
            currLevelBalance = null;
            if (_levelsBalance != null)
                foreach (LevelBalance lb in _levelsBalance.levels)
                    if (lb.levelId == levelStr)
                    {
                        currLevelBalance = lb;
                        break;
                    }

            return currFieldData;
        }

    }
}
