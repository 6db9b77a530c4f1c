/*
 * Quest block of version 2 saves, the version SaveAll writes:
 *   "QuestsBlock": {"CurrentChapter": "<chapter id>", "CurrentDay": <int>,
 *                   "Chapters": [{"id": "<chapter or event pack id>",
 *                                 "Quests": [{"name", "state": "<Quest.State name>", "endtime",
 *                                             "building", "duration"}]}]}
 * Saving takes the live quests of QuestSystem (so quest progress made in play is saved) and
 * refreshes the cache it is given with them; without QuestSystem the cache is written as it is.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Quests;
using SimpleJSON;

namespace Assets.Scripts.Core
{
    public class SaveSerializerV2 : ISaveSerializer
    {
        /// <summary>
        /// The current chapter and day last read or saved, written again while no QuestSystem
        /// exists (for example when saving from the match-3 scene before any garden load).
        /// </summary>
        private static string _lastChapterId = string.Empty;
        private static int _lastDayId;

        public JSONObject SaveQuests(Dictionary<string, List<StorageController.SQuest>> cachedQuests)
        {
            Dictionary<string, List<StorageController.SQuest>> quests = cachedQuests ?? new Dictionary<string, List<StorageController.SQuest>>();
            RefreshFromQuestSystem(quests);

            JSONObject block = new JSONObject();
            block.AddField("CurrentChapter", _lastChapterId);
            block.AddField("CurrentDay", _lastDayId);
            JSONObject chapters = new JSONObject(JSONObject.Type.ARRAY);
            foreach (KeyValuePair<string, List<StorageController.SQuest>> chapter in quests)
            {
                JSONObject chapterObject = new JSONObject();
                chapterObject.AddField("id", chapter.Key);
                JSONObject questsArray = new JSONObject(JSONObject.Type.ARRAY);
                foreach (StorageController.SQuest quest in chapter.Value)
                {
                    questsArray.Add(WriteQuest(quest, quest.State.ToString()));
                }
                chapterObject.AddField("Quests", questsArray);
                chapters.Add(chapterObject);
            }
            block.AddField("Chapters", chapters);
            return block;
        }

        public Dictionary<string, List<StorageController.SQuest>> ReadQuests(JSONClass save, out string currentChapterId, out int currentDayId)
        {
            var result = new Dictionary<string, List<StorageController.SQuest>>();
            currentChapterId = string.Empty;
            currentDayId = 0;
            JSONNode block = save == null ? null : save["QuestsBlock"];
            if (block != null && block.AsObject != null)
            {
                currentChapterId = block["CurrentChapter"].Value ?? string.Empty;
                currentDayId = block["CurrentDay"].AsInt;
                for (int i = 0; i < block["Chapters"].Count; i++)
                {
                    JSONNode chapter = block["Chapters"][i];
                    var list = new List<StorageController.SQuest>();
                    for (int j = 0; j < chapter["Quests"].Count; j++)
                    {
                        JSONNode quest = chapter["Quests"][j];
                        Quest.State state;
                        if (!Enum.TryParse(quest["state"].Value, out state))
                        {
                            continue;
                        }
                        list.Add(ReadQuest(quest, state));
                    }
                    result[chapter["id"].Value] = list;
                }
            }
            RememberCurrent(currentChapterId, currentDayId);
            return result;
        }

        /// <summary>
        /// Puts every chapter's and event pack's live quests into the cache (a chapter and a pack
        /// with one id share one entry) and takes the current chapter and day. Returns false, with
        /// the cache untouched, while there is no QuestSystem.
        /// </summary>
        internal static bool RefreshFromQuestSystem(Dictionary<string, List<StorageController.SQuest>> cache)
        {
            if (!QuestSystem.HasInstance)
            {
                return false;
            }
            QuestSystem questSystem = QuestSystem.Instance;
            var live = new Dictionary<string, List<StorageController.SQuest>>();
            foreach (KeyValuePair<string, Chapter> chapter in questSystem.Chapters)
            {
                var list = GetList(live, chapter.Key);
                foreach (var day in chapter.Value.Days)
                {
                    foreach (KeyValuePair<string, Quest> quest in day.Value.Quests)
                    {
                        list.Add(ToSaved(quest.Key, quest.Value));
                    }
                }
            }
            foreach (KeyValuePair<string, EventPack> pack in questSystem.EventPacks)
            {
                var list = GetList(live, pack.Key);
                foreach (KeyValuePair<string, Quest> quest in pack.Value.EventPackQuests)
                {
                    list.Add(ToSaved(quest.Key, quest.Value));
                }
            }
            foreach (KeyValuePair<string, List<StorageController.SQuest>> entry in live)
            {
                cache[entry.Key] = entry.Value;
            }

            if (!string.IsNullOrEmpty(questSystem.CurrentChaperId))
            {
                _lastChapterId = questSystem.CurrentChaperId;
                Chapter current = questSystem.GetCurrentChapter();
                _lastDayId = current != null ? current.CurrentDayId : 0;
            }
            return true;
        }

        internal static void RememberCurrent(string chapterId, int dayId)
        {
            _lastChapterId = chapterId;
            _lastDayId = dayId;
        }

        internal static string LastChapterId
        {
            get { return _lastChapterId; }
        }

        internal static int LastDayId
        {
            get { return _lastDayId; }
        }

        /// <summary>
        /// A saved quest as both versions write it; they differ only in the state, which version 1
        /// writes as its number and version 2 as its name.
        /// </summary>
        internal static JSONObject WriteQuest(StorageController.SQuest quest, object state)
        {
            JSONObject questObject = new JSONObject();
            questObject.AddField("name", quest.Name);
            questObject.AddField("state", state);
            questObject.AddField("endtime", quest.EndTime);
            questObject.AddField("building", quest.TimedBuilding ?? string.Empty);
            questObject.AddField("duration", quest.DurationTotal);
            return questObject;
        }

        /// <summary>A saved quest as both versions read it, with the state each has parsed.</summary>
        internal static StorageController.SQuest ReadQuest(JSONNode quest, Quest.State state)
        {
            return new StorageController.SQuest
            {
                Name = quest["name"].Value,
                State = state,
                EndTime = quest["endtime"].AsInt,
                TimedBuilding = quest["building"].Value,
                DurationTotal = quest["duration"].AsInt
            };
        }

        private static List<StorageController.SQuest> GetList(Dictionary<string, List<StorageController.SQuest>> quests, string id)
        {
            List<StorageController.SQuest> list;
            if (!quests.TryGetValue(id, out list))
            {
                list = new List<StorageController.SQuest>();
                quests.Add(id, list);
            }
            return list;
        }

        private static StorageController.SQuest ToSaved(string name, Quest quest)
        {
            return new StorageController.SQuest
            {
                Name = name,
                State = quest.Status,
                // Only a timed quest has an end time to resume.
                EndTime = quest.DurationTotal > 0 ? quest.GetEndTime() : 0,
                TimedBuilding = quest.TimedBuilding,
                DurationTotal = quest.DurationTotal
            };
        }
    }
}
