/*
 * One quest of a chapter day or an event pack, read from the quests XML. A quest costs Keys stars.
 * Starting it from the journal spends the stars, makes its QuestsOnStart available and queues its
 * "start" stages in the ActionManager; a quest with a duration then stays in Building until its
 * timer ends (TimedBuilding names the building being worked on), otherwise it completes at once.
 * Completing it makes its QuestsOnFinish available, steps its building's progress, queues its
 * "finish" stages and tells the QuestSystem, which moves on to the next day when a day is done.
 */
using System.Collections.Generic;
using System.Xml;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using UnityEngine;

namespace Assets.Scripts.Quests
{
    public class Quest
    {
        public enum State
        {
            Locked,
            Available,
            Building,
            Complete
        }

        public string Name { get; private set; }
        public int Keys { get; private set; }
        public State Status { get; set; }
        public string TimedBuilding { get; set; }
        /// <summary>Seconds the quest stays in Building; 0 completes it at once.</summary>
        public int DurationTotal { get; set; }
        public string BuildingName { get; private set; }
        public string BuildingSkin { get; private set; }
        public QuestGroup Group { get; set; }

        /// <summary>Quests made available when this one starts, and when it is completed.</summary>
        public IEnumerable<string> QuestsOnStart { get { return _questsOnStart; } }
        public IEnumerable<string> QuestsOnFinish { get { return _questsOnFinish; } }

        /// <summary>True when no other quest lists this one: it is available as soon as its day starts.</summary>
        public bool StartsWithDay { get; set; }

        private readonly List<string> _questsOnStart = new List<string>();
        private readonly List<string> _questsOnFinish = new List<string>();
        private readonly List<ActionStage> _startStages = new List<ActionStage>();
        private readonly List<ActionStage> _finishStages = new List<ActionStage>();
        private int _endTime;

        /// <summary>
        /// Reads &lt;quest id keys duration building skin&gt; with &lt;onstart&gt;, &lt;onfinish&gt;
        /// (quest ids) and &lt;stage name run="start|finish"&gt; children.
        /// </summary>
        public void ReadXml(XmlReader subtree)
        {
            subtree.MoveToContent();
            Name = subtree.GetAttribute("id");
            Keys = ReadInt(subtree.GetAttribute("keys"));
            DurationTotal = ReadInt(subtree.GetAttribute("duration"));
            BuildingName = subtree.GetAttribute("building");
            BuildingSkin = subtree.GetAttribute("skin");

            subtree.Read();
            while (!subtree.EOF)
            {
                if (subtree.NodeType == XmlNodeType.Element && subtree.Name == "onstart")
                {
                    _questsOnStart.Add(subtree.ReadElementContentAsString().Trim());
                    continue;
                }
                if (subtree.NodeType == XmlNodeType.Element && subtree.Name == "onfinish")
                {
                    _questsOnFinish.Add(subtree.ReadElementContentAsString().Trim());
                    continue;
                }
                if (subtree.NodeType == XmlNodeType.Element && subtree.Name == "stage")
                {
                    string stageName = subtree.GetAttribute("name");
                    bool onFinish = subtree.GetAttribute("run") == "finish";
                    var stage = new ActionStage();
                    stage.Owner = ActionStage.StageType.Quest;
                    if (stage.ReadXML(subtree.ReadSubtree(), this, stageName))
                    {
                        (onFinish ? _finishStages : _startStages).Add(stage);
                    }
                }
                subtree.Read();
            }
            subtree.Close();
        }

        private static int ReadInt(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : System.Convert.ToInt32(value);
        }

        /// <summary>A locked quest becomes available; with save the progress is saved at once.</summary>
        public void MakeAvailable(bool save)
        {
            if (Status != State.Locked)
            {
                return;
            }
            Status = State.Available;
            if (save && MonoSingleton<StorageController>.HasInstance)
            {
                MonoSingleton<StorageController>.Instance.SaveAll(false);
            }
        }

        /// <summary>
        /// Starts an available quest: false when it is not available or the player has fewer stars
        /// than it costs.
        /// </summary>
        public bool TryStart()
        {
            if (Status != State.Available)
            {
                Debug.LogFormat("Quest {0} cannot start in state {1}", Name, Status);
                return false;
            }
            if (!GameController.Instance.TrySubstractStars(Keys))
            {
                Debug.LogFormat("Quest {0} needs {1} stars", Name, Keys);
                return false;
            }

            MakeQuestsAvailable(_questsOnStart);
            RunStages(_startStages);

            if (DurationTotal > 0)
            {
                Status = State.Building;
                TimedBuilding = BuildingName;
                _endTime = DateTimeUtils.GetCurrentTime() + DurationTotal;
            }
            else
            {
                Complete();
            }
            SaveWhenIdle();
            return true;
        }

        /// <summary>Resumes the timer of a saved quest, ending at the Unix time endTime (the saved state stays).</summary>
        public void RestartTimer(int endTime)
        {
            _endTime = endTime;
        }

        public int GetEndTime()
        {
            return _endTime;
        }

        public int GetRemainingTime()
        {
            int left = _endTime - DateTimeUtils.GetCurrentTime();
            return left > 0 ? left : 0;
        }

        /// <summary>Completes a building quest whose timer has run out; true when it did.</summary>
        public bool UpdateTimer()
        {
            if (Status != State.Building || GetRemainingTime() > 0)
            {
                return false;
            }
            Complete();
            SaveWhenIdle();
            return true;
        }

        private void Complete()
        {
            Status = State.Complete;
            TimedBuilding = null;
            MakeQuestsAvailable(_questsOnFinish);

            if (!string.IsNullOrEmpty(BuildingName) && GameController.Instance.Locations != null)
            {
                Building building = GameController.Instance.Locations.GetBuildingByName(BuildingName);
                if (building != null)
                {
                    building.StepProgress(BuildingSkin);
                }
            }

            RunStages(_finishStages);
            if (AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackQuestCompleted(Name);
            }
            MonoSingleton<QuestSystem>.Instance.OnQuestCompleted(this);
        }

        private void MakeQuestsAvailable(List<string> names)
        {
            foreach (string questName in names)
            {
                Quest quest = MonoSingleton<QuestSystem>.Instance.GetQuestByName(questName);
                if (quest != null)
                {
                    quest.MakeAvailable(false);
                }
            }
        }

        private void RunStages(List<ActionStage> stages)
        {
            foreach (ActionStage stage in stages)
            {
                MonoSingleton<ActionManager>.Instance.AddStage(stage.Duplicate(), this);
            }
        }

        /// <summary>Saves now, or once the queued stages have run (SaveAll skips while they run).</summary>
        private void SaveWhenIdle()
        {
            if (!MonoSingleton<StorageController>.HasInstance)
            {
                return;
            }
            if (MonoSingleton<ActionManager>.HasInstance && MonoSingleton<ActionManager>.Instance.IsRunning)
            {
                MonoSingleton<ActionManager>.Instance.SaveWhenFinished();
            }
            else
            {
                MonoSingleton<StorageController>.Instance.SaveAll(false);
            }
        }
    }
}
