/*
 * Reads and writes the quest block of a save ("QuestsBlock"). Each save version has its own
 * shape; StorageController picks the serializer by the save's "Version" field.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace Assets.Scripts.Core
{
    public interface ISaveSerializer
    {
        /// <summary>
        /// The quest block: the live quests of QuestSystem when it exists (the cache passed in is
        /// refreshed from them), otherwise the cache as it is.
        /// </summary>
        JSONObject SaveQuests(Dictionary<string, List<StorageController.SQuest>> cachedQuests);

        /// <summary>
        /// The saved quests keyed by chapter or event-pack id, with the current chapter and day; a
        /// null save or block gives an empty dictionary, string.Empty and 0.
        /// </summary>
        Dictionary<string, List<StorageController.SQuest>> ReadQuests(JSONClass save, out string currentChapterId, out int currentDayId);
    }
}
