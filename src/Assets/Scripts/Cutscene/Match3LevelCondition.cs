/*
 * Stage condition: holds once the player's match-3 level is at least the given one
 * (&lt;condition type="match3level" min="5"/&gt;).
 */
using System.Xml.Linq;

namespace Assets.Scripts.Cutscene
{
    public class Match3LevelCondition : StageCondition
    {
        private int _minLevel;

        public override bool ReadXml(XElement element)
        {
            return int.TryParse((string)element.Attribute("min"), out _minLevel);
        }

        protected override bool Evaluate()
        {
            return GameController.HasInstance && GameController.Instance.GetMatch3Level() >= _minLevel;
        }
    }
}
