/*
 * A pack of event quests beside the chapters (&lt;eventpack id&gt; in the quests XML), kept by name
 * in one flat dictionary. Its quests that are not locked count in the journal's daily progress.
 */
using System.Collections.Generic;
using System.Xml;

namespace Assets.Scripts.Quests
{
    public class EventPack
    {
        public string Id { get; private set; }
        public Dictionary<string, Quest> EventPackQuests { get; private set; }

        public EventPack()
        {
            EventPackQuests = new Dictionary<string, Quest>();
        }

        public void ReadXml(XmlReader subtree)
        {
            subtree.MoveToContent();
            Id = subtree.GetAttribute("id");
            while (subtree.ReadToFollowing("quest"))
            {
                var quest = new Quest();
                quest.ReadXml(subtree.ReadSubtree());
                quest.Group = new QuestGroup(quest.Name);
                quest.Group.Quests.Add(quest);
                EventPackQuests[quest.Name] = quest;
            }
            subtree.Close();
        }
    }
}
