/*
 * A cut-scene stage: conditions and an ordered list of actions read from a &lt;stage&gt; element
 * of an XML file (quests, CharacterActions, ProgressFixes):
 *   <stage name="..." weight="3">
 *     <condition type="queststate" quest="q1" state="Complete"/>
 *     <action type="ShowFUE"><stagename>open_journal</stagename></action>
 *   </stage>
 * Start runs the actions one after another, Update drives them each frame until the last one has
 * finished; a finished stage does not start again (Duplicate makes a fresh copy of a template).
 * ForceFinish force-finishes the actions that have not finished yet. Weight is the BaseWeight a
 * character's AI picks stages by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Assets.Scripts.Quests;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    public class ActionStage
    {
        public enum StageType
        {
            Quest,
            Character
        }

        public string Name { get; private set; }
        public int BaseWeight { get; set; }
        /// <summary>
        /// Reads BaseWeight as it is; nothing in this class scales it.
        /// </summary>
        public int Weight
        {
            get { return BaseWeight; }
        }
        public BuildingActionData BActionData { get; set; }
        public StageType Owner { get; set; }

        /// <summary>
        /// Parse clears and refills both lists. Conditions are checked only through
        /// UpdateConditions, and Start does not look at them.
        /// </summary>
        public List<StageCondition> Conditions = new List<StageCondition>();
        public List<ActionBase> ActionQueue = new List<ActionBase>();

        public bool IsRunning { get; private set; }
        public bool IsFinished { get; private set; }

        /// <summary>
        /// The stage element as loaded, kept so that Duplicate can build fresh actions and
        /// conditions from the same XML.
        /// </summary>
        private XElement _xml;
        private Quest _parent;
        /// <summary>
        /// Position in ActionQueue of the action the stage is waiting on. It equals
        /// ActionQueue.Count once every queued action has been passed.
        /// </summary>
        private int _index;
        /// <summary>
        /// Actions marked DoNotWaitForFinish that Advance has moved past while they still run.
        /// Update keeps updating them, and the stage cannot finish while any of them runs.
        /// </summary>
        private readonly List<ActionBase> _background = new List<ActionBase>();

        /// <summary>
        /// Keys match the type attribute ignoring case, so "playanimation" works too. Each lookup
        /// makes a new action object, so no two stages share action state.
        /// </summary>
        private static readonly Dictionary<string, Func<ActionBase>> ActionTypes = new Dictionary<string, Func<ActionBase>>(StringComparer.OrdinalIgnoreCase)
        {
            { "ShowFUE", () => new ActionShowFUE() },
            { "HideFUE", () => new ActionHideFUE() },
            { "UnlockJournalFriend", () => new ActionUnlockJournalFriend() },
            { "UnlockStoryPhoto", () => new ActionUnlockStoryPhoto() },
            { "UnlockPhotoFragment", () => new ActionUnlockPhotoFragment() },
            { "AddCharacter", () => new ActionAddCharacter() },
            { "PlayAnimation", () => new ActionPlayAnimation() },
            { "MoveCharacter", () => new ActionMoveCharacter() },
        };

        public bool ReadXML(XmlReader subtree, Quest parent, string name)
        {
            Name = name;
            _parent = parent;
            try
            {
                // XElement.Load consumes the whole subtree. Closing it in finally, on success or
                // error, leaves the caller's reader on the end of the stage element so it can read
                // on.
                _xml = XElement.Load(subtree);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Stage {0}: {1}", name, e.Message);
                return false;
            }
            finally
            {
                subtree.Close();
            }
            return Parse();
        }

        private bool Parse()
        {
            Conditions.Clear();
            ActionQueue.Clear();

            // Descendants visits every nested element in document order, including the parameter
            // elements inside actions. Elements named neither condition nor action are skipped.
            foreach (XElement element in _xml.Descendants())
            {
                // An absent type attribute casts to null. StageCondition.Create maps null to no
                // condition, and the null check below rejects it for actions.
                string type = (string)element.Attribute("type");
                if (element.Name.LocalName == "condition")
                {
                    StageCondition condition = StageCondition.Create(type);
                    if (condition == null || !condition.ReadXml(element))
                    {
                        Debug.LogErrorFormat("Stage {0}: unknown condition {1}", Name, type);
                        // Any bad condition or action fails the whole stage. What was read before
                        // it stays in the lists.
                        return false;
                    }
                    Conditions.Add(condition);
                }
                else if (element.Name.LocalName == "action")
                {
                    Func<ActionBase> create;
                    if (type == null || !ActionTypes.TryGetValue(type, out create))
                    {
                        Debug.LogErrorFormat("Stage {0}: unknown action {1}", Name, type);
                        return false;
                    }
                    ActionBase action = create();
                    // Each action gets a reader over only its own element, so it cannot read into
                    // the next action.
                    if (!action.ReadXml(element.CreateReader(), _parent, this))
                    {
                        return false;
                    }
                    ActionQueue.Add(action);
                }
            }
            return true;
        }

        /// <summary>Refreshes every condition; true when all of them hold (or there are none).</summary>
        public bool UpdateConditions()
        {
            // Every condition is refreshed first, because All on its own would stop at the first
            // false one and leave later states stale.
            foreach (StageCondition condition in Conditions)
            {
                condition.Update();
            }
            return Conditions.All(x => x.GetState());
        }

        public void Start()
        {
            // A running stage is not restarted, and a finished one never runs again, which is why
            // Quest.RunStages queues duplicates.
            if (IsRunning || IsFinished)
            {
                return;
            }
            IsRunning = true;
            _index = 0;
            _background.Clear();
            // Actions that finish inside their own Start are passed in this same call, so a stage
            // made only of such actions is finished before Start returns.
            Advance();
        }

        public void Update()
        {
            if (!IsRunning)
            {
                return;
            }
            // Background actions are updated before the current one, and only while they run.
            foreach (ActionBase action in _background)
            {
                if (action.IsRunning)
                {
                    action.Update();
                }
            }
            if (_index < ActionQueue.Count && ActionQueue[_index].IsRunning)
            {
                ActionQueue[_index].Update();
            }
            // Advance runs after the updates, so an action that finished this frame is passed at
            // once and the next one starts in the same frame.
            Advance();
        }

        /// <summary>Starts actions in order until one has to be waited for; finishes the stage after the last.</summary>
        private void Advance()
        {
            // Example: A waits, B has DoNotWaitForFinish, and C finishes in its Start. A runs
            // until it finishes. Then, in one Advance, B starts and goes to the background, C
            // starts and finishes, and the loop ends with B still running. The stage finishes on
            // the Update in which B stops.
            while (_index < ActionQueue.Count)
            {
                ActionBase action = ActionQueue[_index];
                // Only actions that are neither running nor finished are started, so an action is
                // not started twice when Advance revisits it each frame.
                if (!action.IsRunning && !action.IsFinished)
                {
                    action.Start();
                }
                if (action.IsFinished)
                {
                    _index++;
                    continue;
                }
                if (action.DoNotWaitForFinish)
                {
                    _background.Add(action);
                    _index++;
                    continue;
                }
                return;
            }
            // Reached only when every queued action has been passed. A background action that is
            // neither finished nor running counts as done.
            if (_background.All(x => x.IsFinished || !x.IsRunning))
            {
                IsRunning = false;
                IsFinished = true;
            }
        }

        public void Stop()
        {
            foreach (ActionBase action in ActionQueue)
            {
                if (action.IsRunning)
                {
                    action.Stop();
                }
            }
            // IsFinished stays false, so a later Start begins again from the first action and
            // skips any that are already finished.
            IsRunning = false;
        }

        public void ForceFinish()
        {
            // Actions not yet started are force-finished as well, not only running ones.
            // Background actions are also in ActionQueue, so they are covered here too.
            foreach (ActionBase action in ActionQueue)
            {
                if (!action.IsFinished)
                {
                    action.ForceFinish();
                }
            }
            IsRunning = false;
            // Once marked finished, Start will not run this stage again.
            IsFinished = true;
        }

        /// <summary>A fresh copy of this stage (same data, new actions and conditions), not started.</summary>
        public ActionStage Duplicate()
        {
            var copy = new ActionStage();
            copy.Name = Name;
            copy.BaseWeight = BaseWeight;
            // BActionData and _xml are shared references; only the actions and conditions are
            // rebuilt, by Parse.
            copy.BActionData = BActionData;
            copy.Owner = Owner;
            copy._parent = _parent;
            copy._xml = _xml;
            if (_xml != null)
            {
                // A stage that was never read has no XML, so its copy has empty lists. The copy
                // starts neither running nor finished.
                copy.Parse();
            }
            return copy;
        }
    }
}
