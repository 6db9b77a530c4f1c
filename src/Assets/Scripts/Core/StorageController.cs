/*
 * Saves and restores the player's progress as JSON. ReadAll takes the cached progress JSON from
 * the local storage, resets every cache, parses the save block by block into private caches, and
 * then swaps in the cached ProgressData. The other cached blocks are pushed into live systems by
 * ApplyQuestProgress, ApplyLocationProgress, ApplyJournalProgress and SpawnSavedCharacters, except
 * the magic box, which is applied while parsing. SaveAll goes the other way: it reads the live
 * scene and systems into a version 2 JSON object and hands it to both local and server storage. A
 * shared _busy flag keeps reads, saves and quest application from overlapping. Separately,
 * ProcessBundleList and ReadBundlesJson store the downloaded bundle list for the current major
 * bundle version and register each bundle with the asset bundle loader.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;
using Assets.Scripts.Server;
using CharacterSystem;
using SimpleJSON;
using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Scene-persistent singleton that owns the live Progress, IAPHistory and DCHistory objects,
    /// plus caches of character, quest, building, journal and magic box state that sit between the
    /// JSON and the game systems.
    /// </summary>
    public class StorageController : MonoSingleton<StorageController>
    {
        /// <summary>
        /// Only SaveExists uses this name; reading and writing of progress go through
        /// GlobalStorageController's storages.
        /// </summary>
        public const string SAVE_FILENAME = "data.json";
        public const string SETTINGS_FILENAME = "settings.xml";
        /// <summary>
        /// The {0} placeholder takes MajorBundleVersionInt, so each major bundle version keeps its
        /// own list file; for example, major 3 gives bundles_gv3.json.
        /// </summary>
        public const string BUNDLES_FILENAME = "bundles_gv{0}.json";

        /// <summary>
        /// True while ReadAll or SaveAll is running. SaveAll and ApplyQuestProgress bail out while
        /// it is set, so a save never snapshots half-loaded state.
        /// </summary>
        private bool _busy = false;
        /// <summary>
        /// ReadAll sets this to true after its first full pass and clears it at the start of every
        /// call.
        /// </summary>
        private bool _gameStarted = false;
        /// <summary>
        /// While true, SaveAll writes nothing. Only ApplyLocationProgress clears it in this code,
        /// so saving resumes once buildings have been restored.
        /// </summary>
        public bool WaitForReapply = false;

        /// <summary>
        /// Quest record as produced and consumed by the ISaveSerializer implementations;
        /// ApplyQuestProgress matches it to live quests by Name.
        /// </summary>
        public struct SQuest
        {
            public string Name;
            public Quest.State State;
            /// <summary>
            /// Passed to RestartTimer as the timer's end point when the quest is restored with a
            /// running timer.
            /// </summary>
            public int EndTime;
            public string TimedBuilding;
            /// <summary>
            /// A value above zero marks a timed quest; ApplyQuestProgress restarts the timer only
            /// in that case and only if the quest is neither Complete nor Locked.
            /// </summary>
            public int DurationTotal;
        }

        /// <summary>
        /// Cached snapshot of one building in a non-default state. Skins lists the names of
        /// purchased skin options.
        /// </summary>
        private struct SBuilding
        {
            public string Name;
            public string CurrentSkin;
            public Building.State State;
            public List<string> Skins;
        }

        /// <summary>
        /// Character skin entry exchanged with the magic box; saved under the JSON keys id, isaval
        /// and unlocked.
        /// </summary>
        public struct SSkins
        {
            public string Id;
            public bool IsAvailable;
            public bool Unlocked;
        }

        /// <summary>
        /// Pet entry exchanged with the magic box. Unlocked is stored under the JSON key isaval.
        /// </summary>
        public struct SPets
        {
            public string Id;
            public bool Unlocked;
            public int CurrentProgressCount;
            public int LastEatTime;
            public int CurrentEatingCount;
        }

        /// <summary>
        /// Saved placement of a scene character. Position and Rotation are stored as separate x/y/z
        /// and rx/ry/rz floats.
        /// </summary>
        public struct SCharacter
        {
            /// <summary>
            /// SpawnSavedCharacters uses the cache key instead when this is null or empty.
            /// </summary>
            public string PrefabName;
            public string CurrentSkinId;
            public bool IdleEnabled;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        /// <summary>
        /// Keyed by character name. Only keys already present here are refreshed by SaveCharacters,
        /// so this dictionary decides which characters are saved at all.
        /// </summary>
        private Dictionary<string, SCharacter> _cachedCharacters = new Dictionary<string, SCharacter>();
        /// <summary>
        /// Chapter or event pack id mapped to its saved quests. It is null until ReadQuests runs;
        /// ApplyQuestProgress returns false in that case.
        /// </summary>
        private Dictionary<string, List<SQuest>> _cachedQuests;
        private List<string> _cachedJournalStory = new List<string>();
        private List<string> _cachedJournalFriends = new List<string>();
        /// <summary>
        /// Historical photo id mapped to the ids of its unlocked fragments.
        /// </summary>
        private Dictionary<string, List<string>> _cachedJournalHistoricalPhotos = new Dictionary<string, List<string>>();
        /// <summary>
        /// Filled by ReadLocation and rebuilt by SaveLocation. ApplyLocationProgress returns false
        /// while it is null.
        /// </summary>
        private List<SBuilding> _cachedBuildings;
        private List<SSkins> _cachedMagicBoxCharacterSkins = new List<SSkins>();
        private List<SPets> _cachedMagicBoxPets = new List<SPets>();
        /// <summary>
        /// Progress parsed from the save. ApplyProgress makes it the live Progress object, so after
        /// that both fields refer to the same instance.
        /// </summary>
        private ProgressData _cachedProgress;

        /// <summary>
        /// Vector3.zero means no stored camera position: SaveProgress then omits the camera keys,
        /// and ReadAll then leaves the camera where it is.
        /// </summary>
        public Vector3 CameraPosition;
        /// <summary>
        /// Chapter id restored by the quest serializer. ClearSaves sets it to string.Empty, and
        /// ApplyQuestProgress treats Empty as having no current chapter to restore.
        /// </summary>
        private string _currentChapter;
        private int _currentDayId;

        /// <summary>
        /// False from Init until ReadAll has completed one full pass.
        /// </summary>
        public bool isReady { get; private set; }

        public IEnumerable<KeyValuePair<string, Chapter>> QuestManager { get; private set; }

        /// <summary>
        /// Live progress that the rest of the game reads and changes. ReadAll and ClearSaves
        /// replace it with a new instance, so a reference held elsewhere can go stale after a load.
        /// </summary>
        public ProgressData Progress;

        public IAPHistory IAPHistory;
        public DailyChallengeHistory DCHistory;

        /// <summary>
        /// Called by ReadAll after Progress has been swapped in, and before the camera is moved.
        /// </summary>
        public System.Action OnUserProgressLoaded;

        public StorageController()
        {

        }

        protected override void Init()
        {
            base.Init();

            // Keeps this object alive across scene loads, so the caches and live data survive
            // switching scenes.
            DontDestroyOnLoad(this);

            isReady = false;
        }

        /// <summary>
        /// Returns the SaveTime of the loaded or last saved progress. SaveAll stamps it with
        /// DateTimeUtils.GetCurrentTime just before serializing, so after a load it is the time of
        /// that save.
        /// </summary>
        public int GetLastSessionTime()
        {
            return Progress.SaveTime;
        }

        /// <summary>
        /// Resets every cache, the live Progress, IAPHistory, DCHistory and the current chapter/day
        /// before parsing, so no block from an earlier load can leak into this one. Blocks missing
        /// from the new JSON stay empty.
        /// </summary>
        private void ClearSaves()
        {
            _cachedProgress = new ProgressData();
            _cachedBuildings = new List<SBuilding>();
            _cachedCharacters = new Dictionary<string, SCharacter>();
            _cachedJournalFriends = new List<string>();
            _cachedJournalHistoricalPhotos = new Dictionary<string, List<string>>();
            _cachedMagicBoxCharacterSkins = new List<SSkins>();
            _cachedJournalStory = new List<string>();
            _cachedQuests = new Dictionary<string, List<SQuest>>();

            _currentChapter = string.Empty;
            _currentDayId = 0;

            Progress = new ProgressData();
            IAPHistory = new IAPHistory();

            DCHistory = new DailyChallengeHistory();
        }

        /// <summary>
        /// Loads progress from the local storage's cached JSON. Parsing runs before the _busy
        /// check, so caches are refreshed even when an earlier call is still marked busy; only the
        /// apply step is skipped then.
        /// </summary>
        public void ReadAll()
        {
            _gameStarted = false;
            // This may be null, for example when there is no save. Each Read* method then just
            // leaves its freshly cleared defaults in place.
            JSONClass cls = GlobalStorageController.Instance.LocalStorage.CachedUserProgress;
            ClearSaves();
            ParseSaves(cls);

            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogFormat("Read All called, busy: {0}", _busy);
            }

            if (_busy)
            {
                return;
            }

            _busy = true;

            // _gameStarted was cleared at the top of this method, so both of these lines run:
            // Progress is first reset and then replaced by the parsed _cachedProgress.
            if (!_gameStarted) Progress = new ProgressData();

            if (!_gameStarted) ApplyProgress();

            if (OnUserProgressLoaded != null)
                OnUserProgressLoaded();

            CameraController camController = FindObjectOfType<CameraController>();
            
            // A zero CameraPosition is taken to mean "nothing saved", which covers a null save and
            // saves written without camera keys.
            if (camController != null && CameraPosition != Vector3.zero) camController.MoveCameraToPosition(CameraPosition, camController.defaultLerpValue, CameraController.CommandPriority.Default);

            _gameStarted = true;
            isReady = true;

            _busy = false;
        }

        /// <summary>
        /// Builds the full save and writes it locally and to the server. It does nothing inside the
        /// match-3 scene unless fromMatch3 is true, while WaitForReapply is set, while the
        /// ActionManager is running, or during another read or save.
        /// </summary>
        public void SaveAll(bool fromMatch3 = false)
        {
            if (!fromMatch3 && SceneLoader.Instance.CurrentSceneName == "Match3Scene") return;

            if (WaitForReapply) return;

            if (ActionManager.HasInstance && ActionManager.Instance.IsRunning)
                return;

            if (_busy)
            {
                return;
            }

            _busy = true;
            // Stamped before SaveProgress runs, so the time written is the time of this save.
            Progress.SaveTime = DateTimeUtils.GetCurrentTime();

            // The quest block is written with the version 2 serializer, matching the Version field
            // below. On load, GetSaveSerializerByJSON reads that field and picks the same
            // serializer.
            ISaveSerializer serializer = GetSaveSerializerByVersion(2);
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("Version", 2);
            jsonObject.AddField("Progress", SaveProgress());
            jsonObject.AddField("Mails", SaveMails());
            jsonObject.AddField("ScheduledFUEs", SaveFue());
            jsonObject.AddField("Fixes", SaveFixes());
            jsonObject.AddField("Boosters", SaveBoosters());

            // The achievement and boost-use blocks are omitted when empty. ReadProgress checks
            // them for null, so a missing block simply loads as empty.
            if (Progress.CompletedAchievements.Count > 0) jsonObject.AddField("CompletedAchievements", SaveAchievements());

            if (Progress.BoostsUsedCounter.Count > 0) jsonObject.AddField("BoostsUseData", SaveUsedBoostsData());

            // Several Save* calls below also rebuild the matching caches from the live scene, so
            // after SaveAll those caches mirror the state that was just saved.
            jsonObject.AddField("CharactersData", SaveCharacters());
            jsonObject.AddField("InputBlock", SaveInput());
            jsonObject.AddField("LocationBlock", SaveLocation());
            jsonObject.AddField("QuestsBlock", SaveQuests(serializer));
            jsonObject.AddField("JournalBlock", SaveJournal());
            jsonObject.AddField("MagicBoxBlock", SaveMagicBox());
            jsonObject.AddField("DailyChallengesBlock", SaveDailyChallenges());
            jsonObject.AddField("IAPHistoryBlock", SaveIAPHistory());

            GlobalStorageController.Instance.LocalStorage.SaveUserProgress(jsonObject);
            GlobalStorageController.Instance.ServerStorage.PostSave(jsonObject);

            _busy = false;
        }

        /// <summary>
        /// Checks only for the data file directly under persistentDataPath. It does not look at the
        /// storage that ReadAll reads.
        /// </summary>
        public bool SaveExists()
        {
            return File.Exists(Application.persistentDataPath + "/" + SAVE_FILENAME);
        }

        /// <summary>
        /// Parses each save block into its cache or live object. ReadMagicBox and ReadInput write
        /// straight into GameController's magic box and input dictionary, so GameController must
        /// exist before ReadAll is called.
        /// </summary>
        private void ParseSaves(JSONClass savesJson)
        {
            ISaveSerializer serializer = GetSaveSerializerByJSON(savesJson);

            ReadProgress(savesJson);
            ReadCharacters(savesJson);
            ReadQuests(savesJson, serializer);
            ReadLocation(savesJson);
            ReadJournal(savesJson);
            ReadMagicBox(savesJson);
            ReadDailyChallenges(savesJson);
            ReadInput(savesJson);
            ReadIAPHistory(savesJson);
        }

        /// <summary>
        /// A null save, or one without a Version field, gives version 0, which selects
        /// SaveSerializerV1.
        /// </summary>
        private ISaveSerializer GetSaveSerializerByJSON(JSONClass savesJson)
        {
            int version = 0;
            if (savesJson != null)
            {
                version = savesJson["Version"].AsInt;
            }
            return GetSaveSerializerByVersion(version);
        }

        /// <summary>
        /// Only 2 maps to SaveSerializerV2; every other value, including future numbers, falls back
        /// to V1.
        /// </summary>
        private ISaveSerializer GetSaveSerializerByVersion(int version)
        {
            switch (version)
            {
                case 2:
                    return new SaveSerializerV2();
                default:
                    return new SaveSerializerV1();
            }
        }

        /// <summary>
        /// Snapshots the scalar Progress fields. As a side effect it refreshes CameraPosition from
        /// the scene's CameraController when one exists.
        /// </summary>
        private JSONObject SaveProgress()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
                Debug.Log("Start Save progress");

            JSONObject cls = new JSONObject();

            CameraController camController = FindObjectOfType<CameraController>();
            
            if (camController) CameraPosition = camController.GetPosition();
            
            cls.AddField("Hearts", Progress.Hearts);
            cls.AddField("Coins", Progress.Coins);
            cls.AddField("Stars", Progress.Stars);
            cls.AddField("Match3Level", Progress.Match3Level);
            cls.AddField("Match3LevelStarted", Progress.Match3LevelStarted);
            cls.AddField("WaitingForNextHeart", Progress.WaitingForNextHeart);
            // Written as a string. ReadProgress reads it back with AsInt, which parses the string
            // form.
            cls.AddField("NextHeartRecoveryTime", Progress.NextHeartRecoveryTime.ToString());
            cls.AddField("SaveTime", Progress.SaveTime);
            cls.AddField("WinningStreak", Progress.WinningStreak);
            cls.AddField("LosingStreak", Progress.LosingStreak);
            cls.AddField("UsedMesseges", Progress.UsedMessegesEver);
            cls.AddField("InviteFriendsAttemts", Progress.InviteFriendsAttemtsCount);
            cls.AddField("LastLevelWithInviteFriends", Progress.LastLevelWithInviteFriends);
            cls.AddField("FacebookReminderAttemtsCount", Progress.FacebookReminderAttemtsCount);
            cls.AddField("LastLevelWithFacebookReminder", Progress.LastLevelWithFacebookReminder);
            cls.AddField("LevelsRow", Progress.LevelsInRowWithOutFail);
            cls.AddField("LastLevelCompleted", Progress.LastLevelCompleted);
            cls.AddField("EverFbLogin", Progress.EverLoginToFacebook);
            cls.AddField("EverClickRateUs", Progress.EverClickRateUs);
            cls.AddField("EverClickFollowUs", Progress.EverClickFollowUs);
            cls.AddField("FbRewardReceived", Progress.FbRewardReceived);
            cls.AddField("RateUsAttempts", Progress.RateUsAttempts);
            cls.AddField("FollowUsAttempts", Progress.FollowUsAttempts);
            cls.AddField("LastLevelWithFollowUs", Progress.LastLevelWithFollowUs);
            cls.AddField("LastLevelWithRateUs", Progress.LastLevelWithRateUs);

            // The camera keys are written only for a non-zero position. On load, missing keys read
            // as 0, so CameraPosition comes back as zero and the camera is not moved.
            if (CameraPosition != Vector3.zero)
            {
                cls.AddField("camerax", CameraPosition.x);
                cls.AddField("cameray", CameraPosition.y);
                cls.AddField("cameraz", CameraPosition.z);
            }
            return cls;
        }

        private JSONObject SaveMails()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string mail in Progress.Mails)
            {
                JSONObject subClass = new JSONObject();
                subClass.AddField("Name", mail);
                cls.Add(subClass);
            }
            return cls;
        }

        private JSONObject SaveFue()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (string fue in Progress.ScheduledFUEs)
            {
                JSONObject subClass = new JSONObject();
                subClass.AddField("name", fue);
                cls.Add(subClass);
            }
            return cls;
        }

        private JSONObject SaveFixes()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            // Fixes are stored as a plain string array, with no wrapper object, and ReadProgress
            // reads each element directly as a string.
            foreach (string fix in Progress.ProgressFixes)
            {
                cls.Add(fix);
            }
            return cls;
        }

        private JSONObject SaveUsedBoostsData()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var elem in Progress.BoostsUsedCounter)
            {
                JSONObject subClass = new JSONObject();
                subClass.AddField("id", elem.Key);
                subClass.AddField("useCount", elem.Value);
                cls.Add(subClass);
            }
            return cls;
        }

        private JSONObject SaveBoosters()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var booster in Progress.Boosters)
            {
                JSONObject subClass = new JSONObject();
                // Type is the enum name, which ReadProgress turns back into BoosterType with
                // Enum.Parse. Count is written as a string and read back with AsInt.
                subClass.AddField("Type", booster.Key.ToString());
                subClass.AddField("Count", booster.Value.ToString());
                cls.Add(subClass);
            }
            return cls;
        }

        private JSONObject SaveAchievements()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var ach in Progress.CompletedAchievements)
            {
                JSONObject subClass = new JSONObject();
                // The enum name is written here and parsed case-sensitively on load, so renaming
                // an AchievementIds member makes older saves throw an ArgumentException during
                // ReadProgress.
                subClass.AddField("name", ach.Key.ToString());
                subClass.AddField("isReported", ach.Value);
                cls.Add(subClass);
            }
            return cls;
        }

        /// <summary>
        /// Rebuilds _cachedProgress from the Progress block and the list blocks next to it. A
        /// missing scalar key reads as 0 or false through SimpleJSON, and for a null save every
        /// field stays at the ProgressData defaults.
        /// </summary>
        private void ReadProgress(JSONClass cls)
        {
            _cachedProgress = new ProgressData();

            if (cls != null)
            {
                _cachedProgress.Hearts = cls["Progress"]["Hearts"].AsInt;
                _cachedProgress.Coins = cls["Progress"]["Coins"].AsInt;
                _cachedProgress.Stars = cls["Progress"]["Stars"].AsInt;
                _cachedProgress.Match3Level = cls["Progress"]["Match3Level"].AsInt;
                _cachedProgress.Match3LevelStarted = cls["Progress"]["Match3LevelStarted"].AsBool;
                _cachedProgress.WaitingForNextHeart = cls["Progress"]["WaitingForNextHeart"].AsBool;
                _cachedProgress.NextHeartRecoveryTime = cls["Progress"]["NextHeartRecoveryTime"].AsInt;
                _cachedProgress.SaveTime = cls["Progress"]["SaveTime"].AsInt;
                _cachedProgress.WinningStreak = cls["Progress"]["WinningStreak"].AsInt;
                _cachedProgress.LosingStreak = cls["Progress"]["LosingStreak"].AsInt;
                _cachedProgress.UsedMessegesEver = cls["Progress"]["UsedMesseges"].AsBool;
                _cachedProgress.InviteFriendsAttemtsCount = cls["Progress"]["InviteFriendsAttemts"].AsInt;
                _cachedProgress.LastLevelWithInviteFriends = cls["Progress"]["LastLevelWithInviteFriends"].AsInt;
                _cachedProgress.LastLevelWithFacebookReminder = cls["Progress"]["LastLevelWithFacebookReminder"].AsInt;
                _cachedProgress.FacebookReminderAttemtsCount = cls["Progress"]["FacebookReminderAttemtsCount"].AsInt;
                _cachedProgress.LevelsInRowWithOutFail = cls["Progress"]["LevelsRow"].AsInt;
                _cachedProgress.LastLevelCompleted = cls["Progress"]["LastLevelCompleted"].AsInt;
                _cachedProgress.EverLoginToFacebook = cls["Progress"]["EverFbLogin"].AsBool;
                _cachedProgress.EverClickRateUs = cls["Progress"]["EverClickRateUs"].AsBool;
                _cachedProgress.EverClickFollowUs = cls["Progress"]["EverClickFollowUs"].AsBool;
                _cachedProgress.FbRewardReceived = cls["Progress"]["FbRewardReceived"].AsBool;
                _cachedProgress.FollowUsAttempts = cls["Progress"]["FollowUsAttempts"].AsInt;
                _cachedProgress.RateUsAttempts = cls["Progress"]["RateUsAttempts"].AsInt;
                _cachedProgress.LastLevelWithFollowUs = cls["Progress"]["LastLevelWithFollowUs"].AsInt;
                _cachedProgress.LastLevelWithRateUs = cls["Progress"]["LastLevelWithRateUs"].AsInt;

                // The camera position is reset and read here as part of progress; it is applied
                // later by ReadAll.
                CameraPosition = Vector3.zero;
                CameraPosition.x = cls["Progress"]["camerax"].AsFloat;
                CameraPosition.y = cls["Progress"]["cameray"].AsFloat;
                CameraPosition.z = cls["Progress"]["cameraz"].AsFloat;

                _cachedProgress.CompletedAchievements = new Dictionary<SocialServices.AchievementIds, bool>();
                // In SimpleJSON a missing key yields a node that compares equal to null, so this
                // check skips achievement data that SaveAll left out.
                if (cls["CompletedAchievements"] != null)
                {
                    for (int i = 0; i < cls["CompletedAchievements"].Count; i++)
                    {
                        string achName = cls["CompletedAchievements"][i]["name"];
                        bool isReported = cls["CompletedAchievements"][i]["isReported"].AsBool;

                        // The third argument makes the parse case-sensitive; an unknown name
                        // throws an ArgumentException, which aborts the rest of the load.
                        SocialServices.AchievementIds ach =
                            (SocialServices.AchievementIds)
                                Enum.Parse(typeof(SocialServices.AchievementIds), achName, false);
                        _cachedProgress.CompletedAchievements.Add(ach, isReported);
                    }
                }

                if (cls["BoostsUseData"] != null)
                {
                    for (int i = 0; i < cls["BoostsUseData"].Count; i++)
                    {
                        string currBoostID = cls["BoostsUseData"][i]["id"];
                        int useCount = cls["BoostsUseData"][i]["useCount"].AsInt;
                        // Dictionary.Add throws on a repeated id. Saves written by
                        // SaveUsedBoostsData come from a dictionary, so their ids are unique.
                        _cachedProgress.BoostsUsedCounter.Add(currBoostID, useCount);
                    }
                }

                if (cls["Mails"] != null)
                {
                    for (int i = 0; i < cls["Mails"].Count; i++)
                    {
                        string mailName = cls["Mails"][i]["Name"];
                        // Repeated mail names are skipped, so each mail appears once in
                        // Progress.Mails.
                        if (_cachedProgress.Mails.Contains(mailName))
                            continue;
                        _cachedProgress.Mails.Add(mailName);
                    }
                }

                if (cls["Boosters"] != null)
                {
                    for (int i = 0; i < cls["Boosters"].Count; i++)
                    {
                        BoosterType type = (BoosterType) Enum.Parse(typeof (BoosterType), cls["Boosters"][i]["Type"]);
                        int count = cls["Boosters"][i]["Count"].AsInt;

                        // A repeated booster type overwrites the earlier count instead of
                        // throwing, so the last entry in the array wins.
                        if (_cachedProgress.Boosters.ContainsKey(type))
                            _cachedProgress.Boosters[type] = count;
                        else
                            _cachedProgress.Boosters.Add(type, count);
                    }
                }

                if (cls["ScheduledFUEs"] != null)
                {
                    for (int i = 0; i < cls["ScheduledFUEs"].Count; i++)
                    {
                        // The JSONNode is converted to a string when it is added to ScheduledFUEs.
                        JSONNode fue = cls["ScheduledFUEs"][i]["name"];
                        _cachedProgress.ScheduledFUEs.Add(fue);
                    }
                }

                if (cls["Fixes"] != null)
                {
                    for (int i = 0; i < cls["Fixes"].Count; i++)
                    {
                        string fix = cls["Fixes"][i];
                        _cachedProgress.ProgressFixes.Add(fix);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the cached progress the live Progress; when nothing has been parsed yet, it starts
        /// from a fresh ProgressData.
        /// </summary>
        public void ApplyProgress()
        {
            if (_cachedProgress != null)
            {
                Progress = _cachedProgress;
            }
            else
            {
                Progress = new ProgressData();
            }
        }

        /// <summary>
        /// Refreshes the cache from live characters and then writes every cache entry. A live
        /// character is saved only if its name is already a cache key, from a loaded save or
        /// AddCharactersInCache. Cached characters that are missing from the scene keep their last
        /// cached data and are still written.
        /// </summary>
        private JSONObject SaveCharacters()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            Dictionary<string, BaseCharacter> chars = GameController.Instance.GetAllCharacters();
            foreach (KeyValuePair<string, BaseCharacter> pair in chars)
            {
                // A registered name with no scene object is only logged; its cache entry, if any,
                // is left untouched and still saved.
                if (pair.Value == null)
                {
                    if (ResourceManager.GetGeneralSettings().DebugMode)
                    {
                        Debug.LogErrorFormat("Character {0} has in charactersList, but not been in the scene", pair);
                    }
                }
                else
                {
                    // Characters flagged to be deleted after their move are dropped from the
                    // cache, so they are not respawned on the next load.
                    if (pair.Value.MovementController != null && pair.Value.MovementController.IsDeleteAfterMove)
                    {
                        if (_cachedCharacters.ContainsKey(pair.Key))
                            _cachedCharacters.Remove(pair.Key);
                    }
                    else
                    {
                        // Example: if the cache holds A and B and the scene holds A and C, A is
                        // refreshed, C is not saved, and B is written from its old cached values.
                        if (_cachedCharacters.ContainsKey(pair.Key))
                        {
                            SCharacter data = new SCharacter();
                            data.Position = pair.Value.GetPosition();
                            data.Rotation = pair.Value.GetRotation();
                            bool isIdle = pair.Value.CharacterAI != null && pair.Value.CharacterAI.IsEnabled;
                            data.IdleEnabled = isIdle;
                            data.PrefabName = pair.Value.gameObject.name;
                            data.CurrentSkinId = pair.Value.GetCurrentCharacterSkin();
                            _cachedCharacters[pair.Key] = data;
                        }
                    }
                }
            }

            foreach (KeyValuePair<string, SCharacter> chr in _cachedCharacters)
            {
                JSONObject subClass = new JSONObject();
                subClass.AddField("name", chr.Key);
                subClass.AddField("prefabname", chr.Value.PrefabName);
                subClass.AddField("currentskin", chr.Value.CurrentSkinId);
                subClass.AddField("idleenabled", chr.Value.IdleEnabled);
                subClass.AddField("x", chr.Value.Position.x);
                subClass.AddField("y", chr.Value.Position.y);
                subClass.AddField("z", chr.Value.Position.z);
                subClass.AddField("rx", chr.Value.Rotation.x);
                subClass.AddField("ry", chr.Value.Rotation.y);
                subClass.AddField("rz", chr.Value.Rotation.z);
                cls.Add(subClass);
            }

            return cls;
        }

        /// <summary>
        /// Fills the character cache from CharactersData. A missing block has Count 0, so the cache
        /// stays empty, and a repeated name keeps the last entry.
        /// </summary>
        private void ReadCharacters(JSONClass cls)
        {
            _cachedCharacters.Clear();

            if (cls == null) return; // no data loaded

            for (int i = 0; i < cls["CharactersData"].Count; i++)
            {
                string name = cls["CharactersData"][i]["name"];
                float posx = cls["CharactersData"][i]["x"].AsFloat;
                float posy = cls["CharactersData"][i]["y"].AsFloat;
                float posz = cls["CharactersData"][i]["z"].AsFloat;
                float rotx = cls["CharactersData"][i]["rx"].AsFloat;
                float roty = cls["CharactersData"][i]["ry"].AsFloat;
                float rotz = cls["CharactersData"][i]["rz"].AsFloat;

                SCharacter chr = new SCharacter
                {
                    PrefabName = cls["CharactersData"][i]["prefabname"].Value,
                    CurrentSkinId = cls["CharactersData"][i]["currentskin"].Value,
                    IdleEnabled = cls["CharactersData"][i]["idleenabled"].AsBool,
                    Position = new Vector3(posx, posy, posz),
                    Rotation = new Vector3(rotx, roty, rotz)
                };

                if (_cachedCharacters.ContainsKey(name))
                {
                    _cachedCharacters[name] = chr;
                }
                else
                {
                    _cachedCharacters.Add(name, chr);
                }
            }
        }

        /// <summary>
        /// Adds or replaces the cache entry for this character, keyed by characterName, using its
        /// current transform, skin, idle state and game object name. This is what makes
        /// SaveCharacters include the character.
        /// </summary>
        public void AddCharactersInCache(BaseCharacter chr)
        {
            SCharacter data = new SCharacter();
            data.PrefabName = chr.gameObject.name;
            data.CurrentSkinId = chr.GetCurrentCharacterSkin();
            bool isIdle = chr.CharacterAI != null && chr.CharacterAI.IsEnabled;
            data.IdleEnabled = isIdle;
            data.Position = chr.GetPosition();
            data.Rotation = chr.GetRotation();
            if (_cachedCharacters.ContainsKey(chr.characterName))
            {
                _cachedCharacters[chr.characterName] = data;
            }
            else
            {
                _cachedCharacters.Add(chr.characterName, data);
            }
        }

        /// <summary>
        /// Removing the entry stops the character from being saved and from being respawned by
        /// SpawnSavedCharacters.
        /// </summary>
        public void RemoveCharacterFromCache(BaseCharacter chr)
        {
            if (_cachedCharacters.ContainsKey(chr.characterName))
                _cachedCharacters.Remove(chr.characterName);
        }

        /// <summary>
        /// Creates every cached character that is not already present with a live object, using the
        /// saved prefab name, transform, idle flag and skin.
        /// </summary>
        public void SpawnSavedCharacters()
        {
            foreach (KeyValuePair<string, SCharacter> pair in _cachedCharacters)
            {
                //if in scene
                if (GameController.Instance.GetAllCharacters().ContainsKey(pair.Key) &&
                    GameController.Instance.GetAllCharacters()[pair.Key] != null)
                    continue;
                if (ResourceManager.GetGeneralSettings().DebugMode)
                    Debug.LogFormat("Spawning {0}", pair.Key);
                string prefabName = pair.Value.PrefabName;
                if (string.IsNullOrEmpty(pair.Value.PrefabName))
                {
                    // Entries without a prefab name fall back to the character name as the prefab
                    // to create.
                    prefabName = pair.Key;
                }
                GameController.Instance.CreateCharacterInScene(
                    prefabName,
                    pair.Value.Position,
                    pair.Value.Rotation,
                    pair.Value.IdleEnabled,
                    pair.Value.CurrentSkinId);
            }
        }

        /// <summary>
        /// The serializer chosen by SaveAll (version 2) decides the shape of the quest block.
        /// </summary>
        private JSONObject SaveQuests(ISaveSerializer serializer)
        {
            return serializer.SaveQuests(_cachedQuests);
        }

        private void ReadQuests(JSONClass cls, ISaveSerializer serializer)
        {
            // Besides the quest cache, the serializer also returns the current chapter id and day
            // id through the out parameters.
            _cachedQuests = serializer.ReadQuests(cls, out _currentChapter, out _currentDayId);
        }

        /// <summary>
        /// Pushes cached quest states into QuestSystem and reports whether anything was applied. It
        /// returns false during a read or save, or before any quests have been parsed, so a caller
        /// may have to call it again later.
        /// </summary>
        public bool ApplyQuestProgress()
        {
            if (_busy)
            {
                return false;
            }
            // A cache key can name a regular chapter, an event pack, or both. Each match is
            // handled in the matching block below.
            if (_cachedQuests == null) return false;

            foreach (KeyValuePair<string, List<SQuest>> chapter in _cachedQuests)
            {
                if (QuestSystem.Instance.Chapters.ContainsKey(chapter.Key))
                {
                    Chapter chap = QuestSystem.Instance.Chapters[chapter.Key];
                    // The chapter's day is reset to 1 here. The saved day is restored at the end
                    // only for the current chapter.
                    chap.CurrentDayId = 1;
                    foreach (var saveQuest in chapter.Value)
                    {
                        // Saved quests are not stored per day, so each name is looked up in every
                        // day of the chapter.
                        foreach (var day in chap.Days)
                        {
                            if (day.Value.Quests.ContainsKey(saveQuest.Name))
                            {
                                day.Value.Quests[saveQuest.Name].Status = saveQuest.State;
                                day.Value.Quests[saveQuest.Name].TimedBuilding = saveQuest.TimedBuilding;

                                // A quest that has reached Building or Complete has already
                                // started, so its QuestsOnStart follow-ups are unlocked again.
                                // MakeAvailable is called with false, and only names present in
                                // the same day are touched.
                                if (day.Value.Quests[saveQuest.Name].Status == Quest.State.Building ||
                                    day.Value.Quests[saveQuest.Name].Status == Quest.State.Complete)
                                {
                                    foreach (var quest in day.Value.Quests[saveQuest.Name].QuestsOnStart)
                                    {
                                        if (day.Value.Quests.ContainsKey(quest))
                                            day.Value.Quests[quest].MakeAvailable(false);
                                    }
                                }

                                // Only a Complete quest also unlocks its QuestsOnFinish
                                // follow-ups.
                                if (day.Value.Quests[saveQuest.Name].Status == Quest.State.Complete)
                                {
                                    foreach (var quest in day.Value.Quests[saveQuest.Name].QuestsOnFinish)
                                    {
                                        if (day.Value.Quests.ContainsKey(quest))
                                            day.Value.Quests[quest].MakeAvailable(false);
                                    }
                                }

                                // The saved timer is resumed only for timed quests that are still
                                // in progress; for Complete or Locked quests the saved timer is
                                // ignored.
                                if (saveQuest.DurationTotal > 0 &&
                                    day.Value.Quests[saveQuest.Name].Status != Quest.State.Complete &&
                                    day.Value.Quests[saveQuest.Name].Status != Quest.State.Locked)
                                {
                                    day.Value.Quests[saveQuest.Name].DurationTotal = saveQuest.DurationTotal;
                                    day.Value.Quests[saveQuest.Name].RestartTimer(saveQuest.EndTime);
                                }
                            }
                        }
                    }
                }
                // Event pack quests follow the same rules as chapter quests, but they are found in
                // the pack's flat EventPackQuests dictionary.
                if (QuestSystem.Instance.EventPacks.ContainsKey(chapter.Key))
                {
                    EventPack chap = QuestSystem.Instance.EventPacks[chapter.Key];
                    foreach (var saveQuest in chapter.Value)
                    {
                        if (chap.EventPackQuests.ContainsKey(saveQuest.Name))
                        {
                            chap.EventPackQuests[saveQuest.Name].Status = saveQuest.State;
                            chap.EventPackQuests[saveQuest.Name].TimedBuilding = saveQuest.TimedBuilding;
                            if (chap.EventPackQuests[saveQuest.Name].Status == Quest.State.Building ||
                                chap.EventPackQuests[saveQuest.Name].Status == Quest.State.Complete)
                            {
                                foreach (var quest in chap.EventPackQuests[saveQuest.Name].QuestsOnStart)
                                {
                                    if (chap.EventPackQuests.ContainsKey(quest))
                                        chap.EventPackQuests[quest].MakeAvailable(false);
                                }
                            }

                            if (chap.EventPackQuests[saveQuest.Name].Status == Quest.State.Complete)
                            {
                                foreach (var quest in chap.EventPackQuests[saveQuest.Name].QuestsOnFinish)
                                {
                                    if (chap.EventPackQuests.ContainsKey(quest))
                                        chap.EventPackQuests[quest].MakeAvailable(false);
                                }
                            }

                            if (saveQuest.DurationTotal > 0 && chap.EventPackQuests[saveQuest.Name].Status != Quest.State.Complete &&
                                chap.EventPackQuests[saveQuest.Name].Status != Quest.State.Locked)
                            {
                                chap.EventPackQuests[saveQuest.Name].DurationTotal = saveQuest.DurationTotal;
                                chap.EventPackQuests[saveQuest.Name].RestartTimer(saveQuest.EndTime);
                            }
                        }
                    }

                }
            }

            // Runs after all chapters, so that the current chapter's day overrides the reset to 1
            // done above.
            if (_currentChapter != string.Empty)
            {
                QuestSystem.Instance.CurrentChaperId = _currentChapter;
                QuestSystem.Instance.GetCurrentChapter().CurrentDayId = _currentDayId;
            }
            return true;
        }

        /// <summary>
        /// Writes only buildings that are not in their default state and rebuilds _cachedBuildings
        /// to match, so a building that returns to its default state drops out of both.
        /// </summary>
        private JSONObject SaveLocation()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);
            _cachedBuildings = new List<SBuilding>();
            foreach (KeyValuePair<string, Building> pair in GameController.Instance.Locations.GetBuildings())
            {
                Building building = pair.Value;
                if (!building.IsDefaultState())
                {
                    JSONObject subClass = new JSONObject();
                    subClass.AddField("name", building.buildingName);
                    subClass.AddField("state", building.CurrentState.ToString());
                    subClass.AddField("currentskin", building.CurrentSkin);
                    SBuilding cachedItem;
                    cachedItem.Name = building.buildingName;
                    cachedItem.State = building.CurrentState;
                    cachedItem.CurrentSkin = building.CurrentSkin;
                    cachedItem.Skins = new List<string>();

                    JSONObject skinsArray = new JSONObject(JSONObject.Type.ARRAY);
                    // An empty object is added for each unpurchased option too. ReadLocation reads
                    // those as entries without a skin name, and ApplyLocationProgress skips them
                    // through IsNullOrEmpty.
                    foreach (var option in building.SkinOptions)
                    {
                        JSONObject skinObject = new JSONObject();
                        BuildingSkinOption buildingSkinOption = option.Value;
                        if (buildingSkinOption.Purchased)
                        {
                            skinObject.AddField("skin", buildingSkinOption.Name);
                            cachedItem.Skins.Add(buildingSkinOption.Name);
                        }

                        skinsArray.Add(skinObject);
                    }

                    subClass.AddField("Skins", skinsArray);

                    _cachedBuildings.Add(cachedItem);
                    cls.Add(subClass);
                }
            }

            return cls;
        }

        /// <summary>
        /// Fills the building cache from LocationBlock. The state name is parsed with Enum.Parse,
        /// so an unknown state name throws, and repeated skin names are kept once.
        /// </summary>
        private void ReadLocation(JSONClass cls)
        {
            _cachedBuildings = new List<SBuilding>();

            if (cls == null) return; // no file

            for (int i = 0; i < cls["LocationBlock"].Count; i++)
            {
                SBuilding saveBuilding;
                saveBuilding.Skins = new List<string>();
                saveBuilding.Name = cls["LocationBlock"][i]["name"];
                saveBuilding.CurrentSkin = cls["LocationBlock"][i]["currentskin"];
                saveBuilding.State = (Building.State) Enum.Parse(typeof (Building.State), cls["LocationBlock"][i]["state"]);

                for (int j = 0; j < cls["LocationBlock"][i]["Skins"].Count; j++)
                {
                    string skin = cls["LocationBlock"][i]["Skins"][j]["skin"];
                    if (!saveBuilding.Skins.Contains(skin))
                        saveBuilding.Skins.Add(skin);
                }

                _cachedBuildings.Add(saveBuilding);
            }
        }

        /// <summary>
        /// Applies cached buildings that exist in the current location; names not found there are
        /// ignored. Purchased flags are only ever set to true here, never cleared.
        /// </summary>
        public bool ApplyLocationProgress()
        {
            if (_cachedBuildings == null) return false;

            foreach (var building in _cachedBuildings)
            {
                if (GameController.Instance.Locations.GetBuildings().ContainsKey(building.Name))
                {
                    Building currBuilding = GameController.Instance.Locations.GetBuildingByName(building.Name);

                    foreach (string skinName in building.Skins)
                    {
                        if (string.IsNullOrEmpty(skinName)) continue;

                        if (currBuilding.SkinOptions.ContainsKey(skinName))
                        {
                            currBuilding.SkinOptions[skinName].Purchased = true;
                        }
                    }

                    // The state is set before the skin, and both go through the Initial setters
                    // instead of normal state changes.
                    currBuilding.SetInitialState(building.State);
                    currBuilding.SetInitialSkin(building.CurrentSkin);
                }
            }

            // Re-enables SaveAll. Until this runs, SaveAll writes nothing.
            WaitForReapply = false;
            return true;
        }

        /// <summary>
        /// Writes every character skin and pet from the magic box and rebuilds both magic box
        /// caches from the same values.
        /// </summary>
        private JSONObject SaveMagicBox()
        {
            JSONObject cls = new JSONObject();

            _cachedMagicBoxCharacterSkins.Clear();
            _cachedMagicBoxPets.Clear();

            JSONObject skins = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var skin in GameController.Instance.MagicBox.GetAllCharacterSkins())
            {
                SSkins cachedSkin;
                JSONObject skinData = new JSONObject();
                cachedSkin.Id = skin.Id;
                cachedSkin.Unlocked = skin.Unlocked;
                cachedSkin.IsAvailable = skin.Available;
                skinData.AddField("id", skin.Id);
                skinData.AddField("isaval", skin.Available);
                skinData.AddField("unlocked", skin.Unlocked);
                _cachedMagicBoxCharacterSkins.Add(cachedSkin);
                skins.Add(skinData);
            }
            cls.AddField("CharacterSkins", skins);

            JSONObject animals = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var animal in GameController.Instance.MagicBox.GetAllPetAnimals())
            {
                SPets cachedPet = new SPets();
                JSONObject petData = new JSONObject();
                cachedPet.Id = animal.Id;
                cachedPet.Unlocked = animal.Unlocked;
                cachedPet.CurrentEatingCount = animal.CurrentEatingCount;
                cachedPet.LastEatTime = animal.LastEatTime;
                petData.AddField("id", animal.Id);
                // The pet's Unlocked flag goes under the key isaval, which ReadMagicBox reads back
                // into Unlocked.
                petData.AddField("isaval", animal.Unlocked);
                petData.AddField("currenteatingcount", animal.CurrentEatingCount);
                petData.AddField("lasteattime", animal.LastEatTime);
                _cachedMagicBoxPets.Add(cachedPet);
                animals.Add(petData);
            }

            cls.AddField("PetAnimals", animals);

            return cls;
        }

        /// <summary>
        /// Writes one entry per DCHistory item, with its state as a numeric code.
        /// ReadDailyChallenges reads the same five keys back.
        /// </summary>
        private JSONObject SaveDailyChallenges()
        {
            JSONObject cls = new JSONObject();

            JSONObject dcs = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var pair in DCHistory.GetItems())
            {
                JSONObject dcData = new JSONObject();
                dcData.AddField("id", pair.Id);
                dcData.AddField("m3Index", pair.M3Index);
                dcData.AddField("state", pair.CurrentStateCode);
                dcData.AddField("endtime", pair.EndTime);
                dcData.AddField("m3st", pair.Match3LevelStarted);
                dcs.Add(dcData);
            }

            cls.AddField("DailyChallenges", dcs);
            return cls;
        }

        /// <summary>
        /// Writes unlocked story photos, unlocked journal friends, and every historical photo with
        /// its unlocked fragments, rebuilding the three journal caches from the same data.
        /// </summary>
        private JSONObject SaveJournal()
        {
            JSONObject cls = new JSONObject();

            _cachedJournalFriends.Clear();
            _cachedJournalStory.Clear();
            _cachedJournalHistoricalPhotos.Clear();

            JSONObject stories = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var pair in GameController.Instance.Journal.GetUnlockedStoryPhotos())
            {
                _cachedJournalStory.Add(pair.Id);

                JSONObject data = new JSONObject();
                data.AddField("id", pair.Id);
                stories.Add(data);
            }

            cls.AddField("stories", stories);
            JSONObject friendsList = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var pair in GameController.Instance.Journal.GetAllJournalFriends())
            {
                if (pair.Unlocked)
                {
                    JSONObject friendData = new JSONObject();
                    _cachedJournalFriends.Add(pair.Id);
                    friendData.AddField("id", pair.Id);
                    friendsList.Add(friendData);
                }
            }

            cls.AddField("Friends", friendsList);

            JSONObject historicals = new JSONObject(JSONObject.Type.ARRAY);
            // Every historical photo is written, even one with no unlocked fragments; ReadJournal
            // drops those on load.
            foreach (var pair in GameController.Instance.Journal.GetAllHistoricalPhotos())
            {
                List<string> historical = new List<string>();
                JSONObject historicalData = new JSONObject();
                historicalData.AddField("id", pair.Id);

                JSONObject frags = new JSONObject(JSONObject.Type.ARRAY);
                foreach (var fragment in pair.GetUnlockedFragments())
                {
                    JSONObject fragData = new JSONObject();
                    string id = fragment.Id;
                    historical.Add(id);
                    fragData.AddField("id", id);
                    frags.Add(fragData);
                }

                historicalData.AddField("fragments", frags);
                historicals.Add(historicalData);

                // Dictionary.Add throws if two historical photos share an id.
                _cachedJournalHistoricalPhotos.Add(pair.Id, historical);
            }

            cls.AddField("Historical", historicals);

            return cls;
        }

        /// <summary>
        /// Replaces DCHistory with a fresh history, which stays empty for a null save or a missing
        /// block.
        /// </summary>
        private void ReadDailyChallenges(JSONClass cls)
        {
            DCHistory = new DailyChallengeHistory();

            if (cls == null) return;

            for (int i = 0; i < cls["DailyChallengesBlock"]["DailyChallenges"].Count; i++)
            {
                string id = cls["DailyChallengesBlock"]["DailyChallenges"][i]["id"];
                int m3Index = cls["DailyChallengesBlock"]["DailyChallenges"][i]["m3Index"].AsInt;
                int code = cls["DailyChallengesBlock"]["DailyChallenges"][i]["state"].AsInt;
                int endTime = cls["DailyChallengesBlock"]["DailyChallenges"][i]["endtime"].AsInt;
                bool m3st = cls["DailyChallengesBlock"]["DailyChallenges"][i]["m3st"].AsBool;

                DCHistory.AddDailyChallengehistoryItem(id, m3Index, code, endTime, m3st);
            }
        }

        /// <summary>
        /// Rebuilds both magic box caches and applies them to the magic box at once, unlike the
        /// other blocks, which wait for an Apply call. For a null save it returns before applying,
        /// so the magic box keeps its current state.
        /// </summary>
        private void ReadMagicBox(JSONClass cls)
        {
            _cachedMagicBoxCharacterSkins.Clear();
            _cachedMagicBoxPets.Clear();

            if (cls == null) return;

            for (int i = 0; i < cls["MagicBoxBlock"]["CharacterSkins"].Count; i++)
            {
                SSkins Skin;
                Skin.Id = cls["MagicBoxBlock"]["CharacterSkins"][i]["id"];
                Skin.IsAvailable = cls["MagicBoxBlock"]["CharacterSkins"][i]["isaval"].AsBool;
                Skin.Unlocked = cls["MagicBoxBlock"]["CharacterSkins"][i]["unlocked"].AsBool;
                _cachedMagicBoxCharacterSkins.Add(Skin);
            }

            for (int i = 0; i < cls["MagicBoxBlock"]["PetAnimals"].Count; i++)
            {
                SPets pet;
                pet.Id = cls["MagicBoxBlock"]["PetAnimals"][i]["id"];
                pet.CurrentProgressCount = cls["MagicBoxBlock"]["PetAnimals"][i]["curm3unlcount"].AsInt;
                pet.Unlocked = cls["MagicBoxBlock"]["PetAnimals"][i]["isaval"].AsBool;
                pet.CurrentEatingCount = cls["MagicBoxBlock"]["PetAnimals"][i]["currenteatingcount"].AsInt;
                pet.LastEatTime = cls["MagicBoxBlock"]["PetAnimals"][i]["lasteattime"].AsInt;
                _cachedMagicBoxPets.Add(pet);
            }

            GameController.Instance.MagicBox.ApplyProgress(_cachedMagicBoxCharacterSkins, _cachedMagicBoxPets);
        }

        /// <summary>
        /// Fills the journal caches. ApplyJournalProgress later hands them to the journal.
        /// </summary>
        private void ReadJournal(JSONClass cls)
        {
            _cachedJournalFriends.Clear();
            _cachedJournalStory.Clear();
            _cachedJournalHistoricalPhotos.Clear();

            if (cls == null) return; // no file

            for (int j = 0; j < cls["JournalBlock"]["stories"].Count; j++)
            {
                _cachedJournalStory.Add(cls["JournalBlock"]["stories"][j]["id"]);
            }

            for (int j = 0; j < cls["JournalBlock"]["Friends"].Count; j++)
            {
                _cachedJournalFriends.Add(cls["JournalBlock"]["Friends"][j]["id"]);
            }

            for (int j = 0; j < cls["JournalBlock"]["Historical"].Count; j++)
            {
                string historyId = cls["JournalBlock"]["Historical"][j]["id"];
                List<string> fragmentsId = new List<string>();
                for (int k = 0; k < cls["JournalBlock"]["Historical"][j]["fragments"].Count; k++)
                {
                    fragmentsId.Add(cls["JournalBlock"]["Historical"][j]["fragments"][k]["id"]);
                }

                // Historical photos without saved fragments are skipped, so only photos with at
                // least one unlocked fragment reach the journal.
                if (fragmentsId.Count > 0)
                {
                    _cachedJournalHistoricalPhotos.Add(historyId, fragmentsId);
                }
            }
        }

        /// <summary>
        /// Applies whatever the journal caches hold: the parsed save after ReadAll, or the last
        /// saved state after SaveJournal.
        /// </summary>
        public void ApplyJournalProgress()
        {
            GameController.Instance.Journal.ApplyProgress(_cachedJournalStory, _cachedJournalFriends,
                _cachedJournalHistoricalPhotos);
        }

        /// <summary>
        /// Saves GameController's user input dictionary as id/value pairs.
        /// </summary>
        private JSONObject SaveInput()
        {
            JSONObject cls = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var inputVar in GameController.Instance.GetUserInputDict())
            {
                JSONObject subClass = new JSONObject();
                subClass.AddField("id", inputVar.Key);
                subClass.AddField("value", inputVar.Value);
                cls.Add(subClass);
            }

            return cls;
        }

        /// <summary>
        /// Clears and refills GameController's live input dictionary directly, so any earlier input
        /// is dropped even when there is no save.
        /// </summary>
        private void ReadInput(JSONClass cls)
        {
            Dictionary<string, string> dict = GameController.Instance.GetUserInputDict();
            dict.Clear();

            if (cls == null) return; // no file

            for (int i = 0; i < cls["InputBlock"].Count; i++)
            {
                string key = cls["InputBlock"][i]["id"];
                // Entries with an empty id are skipped. A repeated id makes Dictionary.Add throw.
                if (key == string.Empty) continue;

                string value = cls["InputBlock"][i]["value"];
                dict.Add(key, value);
            }
        }

        /// <summary>
        /// Writes viewed offers (id and offer version), purchased products (key, count, last
        /// purchase time, offer version), the total money spent and the first launch time.
        /// </summary>
        private JSONObject SaveIAPHistory()
        {
            JSONObject cls = new JSONObject();

            JSONObject offers = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var pair in IAPHistory.GetViewedOffers())
	        {
					JSONObject dcData = new JSONObject();
                    dcData.AddField("id", pair.Id);
                    dcData.AddField("ov", pair.OfferVersion);
                    offers.Add(dcData);				
	        }

            JSONObject items = new JSONObject(JSONObject.Type.ARRAY);
            
            foreach (var pair in IAPHistory.GetItems())
            {
                JSONObject dcData = new JSONObject();
                dcData.AddField("key", pair.ProductKey);
                dcData.AddField("count", pair.PurchaseCount);
                dcData.AddField("lasttime", pair.LastPurchaseUnixTime);
                dcData.AddField("ov", pair.OfferVersion);
                items.Add(dcData);
            }

            cls.AddField("viewedOffers", offers);
            cls.AddField("items", items);
            cls.AddField("moneyspent", IAPHistory.TotalMoneySpent);
            cls.AddField("firstlaunchtime", IAPHistory.FirstLaunchUnixTime);

            return cls;
        }

        /// <summary>
        /// Rebuilds IAPHistory from its block. The history is replaced first, so it is empty when
        /// the save or the block is missing.
        /// </summary>
        private void ReadIAPHistory(JSONClass cls)
        {
            IAPHistory = new IAPHistory();

            if (cls == null) return; // no file

            // AsObject gives null when the block is missing or not an object, so older saves load
            // with an empty history.
            JSONClass data = cls["IAPHistoryBlock"].AsObject;
            if (data == null) return;
            JSONNode items = data["items"];

            for (int i = 0; i < items.Count; i++)
            {
                string prodKey = items[i]["key"];
                // Purchases with an empty product key are ignored.
                if (prodKey == string.Empty) continue;

                int count = items[i]["count"].AsInt;
                int lastTime = items[i]["lasttime"].AsInt;
                int offerVersion = items[i]["ov"].AsInt;
                IAPHistory.AddNewPurchase(prodKey, count, lastTime, offerVersion);
            }
            
            JSONNode offerViews = data["viewedOffers"];
            for (int i = 0; i < offerViews.Count; i++)
            {
                string offerId = offerViews[i]["id"];
                if (string.IsNullOrEmpty(offerId)) continue;

                int offerVersion = offerViews[i]["ov"].AsInt;
                IAPHistory.AddOfferView(offerId, offerVersion);
            }

            IAPHistory.TotalMoneySpent = data["moneyspent"].AsFloat;
            IAPHistory.FirstLaunchUnixTime = data["firstlaunchtime"].AsInt;

            // Called after all purchases, offer views and totals are in place, so the history's
            // derived values are computed from the complete data.
            IAPHistory.Recalculate();
        }

        /// <summary>
        /// Stores a downloaded bundle list and parses it. An empty array returns false and leaves
        /// any existing file alone; otherwise File.Create overwrites the file for the current major
        /// version.
        /// </summary>
        public bool ProcessBundleList(byte[] bytes)
        {
            if (bytes.Length < 1)
            {
                return false;
            }

            using (FileStream fs = File.Create(Application.persistentDataPath + "/" + GetBundlesFileName()))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();
            }
            
            return ReadBundlesJson();
        }

        /// <summary>
        /// Registers every bundle listed in the stored file with AssetBundlesLoader and returns
        /// false if the file is missing or its contents cannot be read as expected.
        /// </summary>
        public bool ReadBundlesJson()
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Try read file from path: " + Application.persistentDataPath + "/" + GetBundlesFileName());
            }
            if (!File.Exists(Application.persistentDataPath + "/" + GetBundlesFileName()))
            {
                Debug.LogError("Bundles file not exists");
                return false;
            }
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("Try to write file to path: " + Application.persistentDataPath + "/" + GetBundlesFileName());
            }
            string json = Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/" + GetBundlesFileName()));
           
            try
            {
                JSONNode cls = JSONNode.Parse(json);
                // The file must hold a data object that maps bundle names to integer versions. If
                // data is missing, the foreach fails and the catch returns false, but bundles
                // registered before the failure stay registered.
                JSONClass list = cls.AsObject["data"] as JSONClass;
                foreach (var pair in list)
                {
                    BundleParams bundle = new BundleParams();

                    KeyValuePair<string, JSONNode> bundleParams = (KeyValuePair<string, JSONNode>)pair;

                    bundle.name = bundleParams.Key;

                    int version = bundleParams.Value.AsInt;
                    bundle.version = version;
                    bundle.fullVersion = GetFullBundleVersion(version);

                    // Example with major version 3, bundle version 12 and name ui: the path ends
                    // in v2-bundles/ followed by the bundle type, then /gv3/v12/ui.bundle, all
                    // after the base URL.
                    bundle.fileName = string.Format("{0}{1}{2}/gv{3}/v{4}/{5}.bundle", 
                        ConstantsNetwork.GetBaseURL(),
                        "v2-bundles/", 
                        ConstantsNetwork.GetBundleType(), 
                        ResourceManager.GetGeneralSettings().MajorBundleVersionInt.ToString(), 
                        version, 
                        bundle.name);
                    
                    AssetBundlesLoader.Instance.AddBundleParams(bundle);
                }
            }
            catch (Exception ex)
            {
                Debug.LogFormat("Exception reading bundles json {0}", ex.Message);
                return false;
            }
            return true;
        }

        private string GetBundlesFileName()
        {
            return string.Format(BUNDLES_FILENAME, ResourceManager.GetGeneralSettings().MajorBundleVersionInt);
        }
        /// <summary>
        /// Combines the major and bundle versions into one number, for example 3*10000+12=30012.
        /// The two parts stay separate only while the bundle version is below 10000.
        /// </summary>
        private int GetFullBundleVersion(int version)
        {
            return ResourceManager.GetGeneralSettings().MajorBundleVersionInt*10000 + version;
        }
    }
}
