/*
 * A level won by collecting its goals (LevelLoadController.GetLevelTasks): chips of a colour, jam,
 * gnomes, diamonds, lizards, honey, colour blocks, bombs. Each collected piece with a goal id
 * counts, is shown in the goal panel and charges the rollers; the level is complete when every goal
 * is reached. A honey goal (count 0) means all the honey on the board.
 */
using System.Collections.Generic;
using Match3Level;
using UnityEngine;

namespace Match3Engine
{
    public class CollectLevelLogic : LevelLogic
    {
        public class CollectTarget
        {
            public int id;
            public int need;
            public int count;

            public bool IsReached
            {
                get { return count >= need; }
            }
        }

        private readonly List<CollectTarget> _targets = new List<CollectTarget>();

        /// <summary>The goals not reached yet.</summary>
        public List<CollectTarget> Collecting
        {
            get { return _targets.FindAll(t => !t.IsReached); }
        }

        public List<CollectTarget> AllTargets
        {
            get { return _targets; }
        }

        public CollectLevelLogic(int levelNum, FieldData fieldData, LevelBalance balance) : base(levelNum, fieldData, balance)
        {
            Dictionary<string, KeyValuePair<int, int>> tasks = LevelLoadController.GetLevelTasks(levelNum);
            if (tasks == null)
            {
                return;
            }
            foreach (KeyValuePair<int, int> task in tasks.Values)
            {
                int need = task.Value;
                if (task.Key == Constants.COLLECT_HONEY_ID && need == 0)
                {
                    need = CountOnField<Honey>();
                }
                _targets.Add(new CollectTarget { id = task.Key, need = need });
            }
        }

        public override void Start()
        {
            base.Start();
            foreach (CollectTarget t in _targets)
            {
                HUDController.AddSlotToCollectPanel(t.id, t.need);
            }
        }

        public override void Collect(CollectItemData data)
        {
            foreach (Component c in FieldAssistant.main.GetCachedItems(typeof(Roller)).ToArray())
            {
                ((Roller)c).OnCollect(data.id);
            }
            CollectTarget target = _targets.Find(t => t.id == data.id && !t.IsReached);
            if (target == null)
            {
                return;
            }
            target.count++;
            HUDController.SetCollectPanelSlotData(target.id, target.count, target.need);
            if (data.objGenerator != null)
            {
                GameObject flyer = data.objGenerator();
                Vector3? goal = HUDController.GetCollectPanelSlotPos(target.id);
                FlyAnimation fly = flyer != null ? flyer.GetComponent<FlyAnimation>() : null;
                if (flyer != null)
                {
                    flyer.transform.position = data.bornPos;
                }
                if (fly != null && goal.HasValue && FieldCamera.Instance != null)
                {
                    Vector3 to = FieldCamera.Instance.camera.ScreenToWorldPoint(goal.Value);
                    to.z = data.bornPos.z;
                    fly.FlyTo(to, 1f, 1f);
                }
            }
        }

        public override bool IsComplete()
        {
            return _targets.TrueForAll(t => t.IsReached);
        }
    }
}
