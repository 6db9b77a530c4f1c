/*
 * Stage condition: holds while the named quest is in the given state
 * (&lt;condition type="queststate" quest="q1" state="Complete"/&gt;).
 */
using System;
using System.Xml.Linq;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    public class QuestStateCondition : StageCondition
    {
        private string _questName;
        private Quest.State _state;

        public override bool ReadXml(XElement element)
        {
            _questName = (string)element.Attribute("quest");
            string state = (string)element.Attribute("state");
            // The state text matches ignoring case, so "complete" is accepted for Complete.
            return _questName != null && state != null && Enum.TryParse(state, true, out _state);
        }

        protected override bool Evaluate()
        {
            // With no quest system, or no quest of that name, the condition reads false instead of
            // failing.
            if (!QuestSystem.HasInstance)
            {
                return false;
            }
            // The quest is looked up on each Update, so its current status is what gets compared.
            Quest quest = QuestSystem.Instance.GetQuestByName(_questName);
            return quest != null && quest.Status == _state;
        }
    }
}
