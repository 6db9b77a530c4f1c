/*
 * One day of a chapter: its quests by name, in the order of the quests XML. A day is done when
 * every quest is complete; the journal shows its available and building quests and its progress.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Assets.Scripts.Quests
{
    public class Day
    {
        public int Id { get; private set; }
        public Dictionary<string, Quest> Quests { get; private set; }
        public List<QuestGroup> Groups { get; private set; }

        public Day(int id)
        {
            Id = id;
            Quests = new Dictionary<string, Quest>();
            Groups = new List<QuestGroup>();
        }

        /// <summary>Reads the &lt;quest&gt; elements of a &lt;day&gt;, directly or inside &lt;group id&gt;.</summary>
        public void ReadXml(XmlReader subtree)
        {
            subtree.MoveToContent();
            QuestGroup group = null;
            while (subtree.Read())
            {
                if (subtree.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                if (subtree.Name == "group")
                {
                    group = new QuestGroup(subtree.GetAttribute("id"));
                    Groups.Add(group);
                }
                else if (subtree.Name == "quest")
                {
                    int depth = subtree.Depth;
                    var quest = new Quest();
                    quest.ReadXml(subtree.ReadSubtree());
                    // Quests outside a group element form a group of their own.
                    QuestGroup owner = depth > 1 && group != null ? group : new QuestGroup(quest.Name);
                    if (owner != group)
                    {
                        Groups.Add(owner);
                    }
                    owner.Quests.Add(quest);
                    quest.Group = owner;
                    Quests[quest.Name] = quest;
                }
            }
            subtree.Close();
        }

        public int GetTotalQuestsCount()
        {
            return Quests.Count;
        }

        public int GetCompletedQuestsCount()
        {
            return Quests.Values.Count(x => x.Status == Quest.State.Complete);
        }

        public bool IsCompleted()
        {
            return Quests.Count > 0 && GetCompletedQuestsCount() == Quests.Count;
        }

        /// <summary>The smallest star cost among the available quests, 0 when none is available.</summary>
        public int GetMinKeysAmountForAvailableQuests()
        {
            var available = Quests.Values.Where(x => x.Status == Quest.State.Available).ToList();
            return available.Count == 0 ? 0 : available.Min(x => x.Keys);
        }

        /// <summary>Makes the quests that no other quest unlocks available (the day has begun).</summary>
        public void Begin()
        {
            foreach (Quest quest in Quests.Values)
            {
                if (quest.StartsWithDay)
                {
                    quest.MakeAvailable(false);
                }
            }
        }
    }
}
