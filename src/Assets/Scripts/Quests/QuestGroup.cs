/*
 * A named group of quests inside a day (the &lt;group id&gt; element of the quests XML); quests read
 * outside any group get a group of their own. The journal blocks its input per group while a
 * group's quest stages run.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Quests
{
    public class QuestGroup
    {
        public string GroupId { get; private set; }
        public List<Quest> Quests { get; private set; }

        public QuestGroup(string groupId)
        {
            GroupId = groupId;
            Quests = new List<Quest>();
        }
    }
}
