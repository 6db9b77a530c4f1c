/*
 * Stage condition: holds while the given chapter is the current one
 * (&lt;condition type="chapter" id="training"/&gt;).
 */
using System.Xml.Linq;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    public class ChapterCondition : StageCondition
    {
        private string _chapterId;

        public override bool ReadXml(XElement element)
        {
            _chapterId = (string)element.Attribute("id");
            return _chapterId != null;
        }

        protected override bool Evaluate()
        {
            return QuestSystem.HasInstance && QuestSystem.Instance.CurrentChaperId == _chapterId;
        }
    }
}
