/*
 * Base of the conditions a stage checks before it may run (&lt;condition type="..."/&gt;). Update
 * re-evaluates the condition against the game state and GetState returns the last result. Create
 * makes the condition named by the type attribute: "queststate", "match3level" or "chapter".
 */
using System.Xml.Linq;

namespace Assets.Scripts.Cutscene
{
    public abstract class StageCondition
    {
        private bool _state;

        public static StageCondition Create(string type)
        {
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "queststate":
                    return new QuestStateCondition();
                case "match3level":
                    return new Match3LevelCondition();
                case "chapter":
                    return new ChapterCondition();
                default:
                    return null;
            }
        }

        public abstract bool ReadXml(XElement element);

        protected abstract bool Evaluate();

        public void Update()
        {
            _state = Evaluate();
        }

        public bool GetState()
        {
            return _state;
        }
    }
}
