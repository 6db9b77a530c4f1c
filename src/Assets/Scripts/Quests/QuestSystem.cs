/*
 * Keeps the story's chapters, days and event packs, read from the "quests" settings XML, and the
 * chapter the player is on. Initialize (GameController.Reset) reads the data, begins the first day
 * of every chapter, then applies the saved quest progress and the one-time progress fixes. Update
 * completes building quests whose timers ran out. When the current day is done the chapter moves
 * to its next day; when the chapter is done the next chapter becomes current and its location
 * loads. Lives across scene loads with the GameController.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Quests
{
    public class QuestSystem : MonoSingleton<QuestSystem>
    {
        public const string CONFIG_PATH = "quests";

        public Dictionary<string, Chapter> Chapters { get; private set; }
        public Dictionary<string, EventPack> EventPacks { get; private set; }
        /// <summary>Every quest of the chapters and event packs by name.</summary>
        public Dictionary<string, Quest> AllQuests { get; private set; }

        /// <summary>Chapter ids in the order of the XML.</summary>
        private readonly List<string> _chapterOrder = new List<string>();

        public string CurrentChaperId { get; set; }

        protected override void Init()
        {
            base.Init();
            DontDestroyOnLoad(gameObject);
            Chapters = new Dictionary<string, Chapter>();
            EventPacks = new Dictionary<string, EventPack>();
            AllQuests = new Dictionary<string, Quest>();
        }

        public void Initialize()
        {
            ReadConfig();

            MonoSingleton<StorageController>.Instance.ApplyQuestProgress();
            new ProgressFixator().ApplyFixes();
        }

        private void ReadConfig()
        {
            Chapters = new Dictionary<string, Chapter>();
            EventPacks = new Dictionary<string, EventPack>();
            AllQuests = new Dictionary<string, Quest>();
            _chapterOrder.Clear();
            CurrentChaperId = string.Empty;

            TextAsset textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);
            if (!textAsset)
            {
                Debug.Log("Problem loading quests XML");
                return;
            }

            XmlReader reader = XmlReader.Create(new MemoryStream(textAsset.bytes));
            reader.MoveToContent();
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (reader.Name == "chapter")
                {
                    var chapter = new Chapter();
                    chapter.ReadXml(reader.ReadSubtree());
                    Chapters[chapter.Id] = chapter;
                    _chapterOrder.Add(chapter.Id);
                    foreach (Day day in chapter.Days.Values)
                    {
                        foreach (Quest quest in day.Quests.Values)
                        {
                            AllQuests[quest.Name] = quest;
                        }
                    }
                }
                else if (reader.Name == "eventpack")
                {
                    var pack = new EventPack();
                    pack.ReadXml(reader.ReadSubtree());
                    EventPacks[pack.Id] = pack;
                    foreach (Quest quest in pack.EventPackQuests.Values)
                    {
                        AllQuests[quest.Name] = quest;
                    }
                }
            }
            reader.Close();

            // A quest that no other quest unlocks is available from the start of its day.
            var unlocked = new HashSet<string>(AllQuests.Values.SelectMany(x => x.QuestsOnStart.Concat(x.QuestsOnFinish)));
            foreach (Quest quest in AllQuests.Values)
            {
                quest.StartsWithDay = !unlocked.Contains(quest.Name);
            }
            foreach (Chapter chapter in Chapters.Values)
            {
                Day day = chapter.GetCurrentDay();
                if (day != null)
                {
                    day.Begin();
                }
            }
            foreach (EventPack pack in EventPacks.Values)
            {
                foreach (Quest quest in pack.EventPackQuests.Values.Where(x => x.StartsWithDay))
                {
                    quest.MakeAvailable(false);
                }
            }

            if (_chapterOrder.Count > 0)
            {
                CurrentChaperId = _chapterOrder[0];
            }
        }

        public Chapter GetCurrentChapter()
        {
            Chapter chapter;
            if (!string.IsNullOrEmpty(CurrentChaperId) && Chapters.TryGetValue(CurrentChaperId, out chapter))
            {
                return chapter;
            }
            return null;
        }

        public Quest GetQuestByName(string questName)
        {
            Quest quest;
            return questName != null && AllQuests.TryGetValue(questName, out quest) ? quest : null;
        }

        /// <summary>Starts a quest from the journal (spends its stars); false when it cannot start.</summary>
        public bool TryStartQuest(Quest quest)
        {
            return quest != null && quest.TryStart();
        }

        public int GetUnlockedEventPackQuestsCount()
        {
            return EventPacks.Values.Sum(x => x.EventPackQuests.Values.Count(q => q.Status != Quest.State.Locked));
        }

        public int GetUnlockedEventPackCompletedQuestsCount()
        {
            return EventPacks.Values.Sum(x => x.EventPackQuests.Values.Count(q => q.Status == Quest.State.Complete));
        }

        /// <summary>Moves on to the next day, or the next chapter, when the current one is done.</summary>
        public void OnQuestCompleted(Quest quest)
        {
            Chapter chapter = GetCurrentChapter();
            if (chapter == null || !chapter.Days.Values.Any(x => x.Quests.ContainsKey(quest.Name)))
            {
                return;
            }
            Day day = chapter.GetCurrentDay();
            if (day == null || !day.IsCompleted())
            {
                return;
            }
            if (chapter.NextDay())
            {
                return;
            }
            int index = _chapterOrder.IndexOf(chapter.Id);
            if (index >= 0 && index + 1 < _chapterOrder.Count)
            {
                CurrentChaperId = _chapterOrder[index + 1];
                if (GameController.HasInstance)
                {
                    GameController.Instance.OnChapterSwitch();
                }
            }
        }

        private void Update()
        {
            foreach (Quest quest in AllQuests.Values)
            {
                quest.UpdateTimer();
            }
        }
    }
}
