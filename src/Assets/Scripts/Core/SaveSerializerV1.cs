/*
 * Quest block of saves older than version 2 (no "Version" field): an array of chapters, the
 * current one flagged, with the quest states as numbers:
 *   "QuestsBlock": [{"chapter": "<id>", "current": bool, "day": <int>,
 *                    "quests": [{"name", "state": <int>, "endtime", "building", "duration"}]}]
 * SaveAll writes version 2; this serializer reads old saves and can still write the old shape.
 */
using System.Collections.Generic;
using Assets.Scripts.Quests;
using SimpleJSON;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Shares its quest encoding and current-chapter memory with SaveSerializerV2's static helpers,
    /// so reading a save of either version updates the one chapter and day that the next save
    /// writes.
    /// </summary>
    public class SaveSerializerV1 : ISaveSerializer
    {
        public JSONObject SaveQuests(Dictionary<string, List<StorageController.SQuest>> cachedQuests)
        {
            // A null cache becomes an empty dictionary, so with no QuestSystem a null cache writes
            // an empty array.
            Dictionary<string, List<StorageController.SQuest>> quests = cachedQuests ?? new Dictionary<string, List<StorageController.SQuest>>();
            // This has to run before the loop because it also updates LastChapterId and LastDayId,
            // which decide below which entry is flagged current.
            SaveSerializerV2.RefreshFromQuestSystem(quests);

            JSONObject block = new JSONObject(JSONObject.Type.ARRAY);
            foreach (KeyValuePair<string, List<StorageController.SQuest>> chapter in quests)
            {
                // An entry is flagged only when its key equals the remembered chapter; if none
                // matches (for example the remembered id is empty), no entry is flagged and
                // reading the block back gives an empty chapter and day 0.
                bool isCurrent = chapter.Key == SaveSerializerV2.LastChapterId;
                JSONObject chapterObject = new JSONObject();
                chapterObject.AddField("chapter", chapter.Key);
                chapterObject.AddField("current", isCurrent);
                // Only the flagged entry carries the day; every other entry is written with day 0.
                chapterObject.AddField("day", isCurrent ? SaveSerializerV2.LastDayId : 0);
                JSONObject questsArray = new JSONObject(JSONObject.Type.ARRAY);
                foreach (StorageController.SQuest quest in chapter.Value)
                {
                    // Version 1 stores the state as the enum's number, where version 2 stores its
                    // name.
                    questsArray.Add(SaveSerializerV2.WriteQuest(quest, (int)quest.State));
                }
                chapterObject.AddField("quests", questsArray);
                block.Add(chapterObject);
            }
            return block;
        }

        public Dictionary<string, List<StorageController.SQuest>> ReadQuests(JSONClass save, out string currentChapterId, out int currentDayId)
        {
            var result = new Dictionary<string, List<StorageController.SQuest>>();
            currentChapterId = string.Empty;
            currentDayId = 0;
            // A null save or a missing block leaves the block null.
            JSONNode block = save == null ? null : save["QuestsBlock"];
            // A block that is not an array, such as a version 2 object, is treated as empty.
            if (block == null || block.AsArray == null)
            {
                // Remembering the empty chapter and day 0 here keeps a later save without
                // QuestSystem from writing the chapter and day of an earlier save.
                SaveSerializerV2.RememberCurrent(currentChapterId, currentDayId);
                return result;
            }
            for (int i = 0; i < block.Count; i++)
            {
                JSONNode chapter = block[i];
                string id = chapter["chapter"].Value;
                // If several entries are flagged current, the last one wins: entries flagged for
                // "c1" day 2 and then "c2" day 5 leave "c2" and 5.
                if (chapter["current"].AsBool)
                {
                    currentChapterId = id;
                    currentDayId = chapter["day"].AsInt;
                }
                var list = new List<StorageController.SQuest>();
                for (int j = 0; j < chapter["quests"].Count; j++)
                {
                    JSONNode quest = chapter["quests"][j];
                    // The number is cast straight to Quest.State without being checked, while
                    // version 2 skips any quest whose state name does not parse.
                    list.Add(SaveSerializerV2.ReadQuest(quest, (Quest.State)quest["state"].AsInt));
                }
                // When two entries have the same id, the later entry's list replaces the earlier
                // one.
                result[id] = list;
            }
            // Saving without QuestSystem then writes the chapter and day read here.
            SaveSerializerV2.RememberCurrent(currentChapterId, currentDayId);
            return result;
        }
    }
}
