/*
 * Runs the cut-scene stages of quests one after another, one stage per frame step. A queued stage
 * whose conditions do not hold is dropped. IsRunning is true while stages wait or run: the garden
 * buttons, the idle AI and saving hold back meanwhile. Pause holds the queue (while location
 * bundles load), and so does any scene but the garden, whose windows the stages use. While a
 * quest's stages run, the journal's input is blocked for the quest's group; a save asked for
 * during the run is made when the queue is empty. Lives across scene loads with the GameController.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Cutscene
{
    public class ActionManager : MonoSingleton<ActionManager>
    {
        private readonly List<ActionStage> _queue = new List<ActionStage>();
        private readonly Dictionary<ActionStage, Quest> _owners = new Dictionary<ActionStage, Quest>();
        private bool _saveWhenFinished;

        public bool IsRunning
        {
            get { return _queue.Count > 0; }
        }

        public bool IsPaused { get; private set; }

        protected override void Init()
        {
            base.Init();
            DontDestroyOnLoad(gameObject);
        }

        public void Pause(bool pause)
        {
            IsPaused = pause;
        }

        /// <summary>Queues a stage; parent is the quest it belongs to, or null.</summary>
        public void AddStage(ActionStage stage, Quest parent)
        {
            _queue.Add(stage);
            if (parent != null)
            {
                _owners[stage] = parent;
                UIQuestJournalWindow journal = GetJournal();
                if (journal != null && parent.Group != null)
                {
                    journal.BlockInputByQuest(parent.Group);
                }
            }
        }

        public void SaveWhenFinished()
        {
            _saveWhenFinished = true;
        }

        private void Update()
        {
            if (IsPaused || _queue.Count == 0 || SceneManager.GetActiveScene().name != "GardenScene")
            {
                return;
            }

            ActionStage stage = _queue[0];
            if (!stage.IsRunning && !stage.IsFinished)
            {
                if (stage.UpdateConditions())
                {
                    stage.Start();
                }
                else
                {
                    RemoveHead(stage);
                    return;
                }
            }
            else
            {
                stage.Update();
            }

            if (stage.IsFinished)
            {
                RemoveHead(stage);
            }
        }

        private void RemoveHead(ActionStage stage)
        {
            _queue.RemoveAt(0);
            Quest parent;
            if (_owners.TryGetValue(stage, out parent))
            {
                _owners.Remove(stage);
                UIQuestJournalWindow journal = GetJournal();
                if (journal != null && parent.Group != null && !_owners.ContainsValue(parent))
                {
                    journal.UnlockInputByQuest(parent.Group);
                }
            }
            if (_queue.Count == 0 && _saveWhenFinished)
            {
                _saveWhenFinished = false;
                if (StorageController.HasInstance)
                {
                    StorageController.Instance.SaveAll(false);
                }
            }
        }

        private static UIQuestJournalWindow GetJournal()
        {
            if (!UIMainController.HasInstance || !UIMainController.Instance.HasWindow("Journal"))
            {
                return null;
            }
            return UIMainController.Instance.GetWindow<UIQuestJournalWindow>("Journal");
        }
    }
}
