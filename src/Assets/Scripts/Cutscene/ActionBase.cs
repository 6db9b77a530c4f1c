/*
 * Base of the cut-scene actions a stage runs in order. Start marks the action running, Finish
 * marks it finished so the stage moves on (an action with DoNotWaitForFinish lets the stage move
 * on at once and keeps running beside it), Stop halts it, and ForceFinish applies its end state
 * without playing it. The actions read their own parameters in ReadXml.
 */
using System.Xml;
using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    public abstract class ActionBase
    {
        public bool IsRunning { get; private set; }
        public bool IsFinished { get; private set; }
        public bool DoNotWaitForFinish { get; set; }

        public virtual void Start()
        {
            IsRunning = true;
            IsFinished = false;
        }

        /// <summary>Called every frame while the action runs.</summary>
        public virtual void Update()
        {
        }

        public virtual void Finish()
        {
            IsRunning = false;
            IsFinished = true;
        }

        public virtual void Stop()
        {
            IsRunning = false;
        }

        public virtual void ForceFinish()
        {
            IsRunning = false;
            IsFinished = true;
        }

        public virtual bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            return true;
        }

        /// <summary>A number parameter of ReadXml, written with a dot whatever the culture.</summary>
        protected static float ReadFloat(string value)
        {
            return System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
