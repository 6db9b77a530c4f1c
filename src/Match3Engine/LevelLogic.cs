/*
 * The rules of a running level, kept by SessionAssistant.logic: the moves or the time left, the
 * energy that chips and blasts bring (a full bar turns a chip into a rainbow, on a slot the external
 * predicate allows), the goods that add moves, the new chips generators make (jam jars and acorns
 * by the level's chances, plain chips by ChipSet), the lizards that appear by moves, and the goals
 * (in the subclass). It shows its counters on the HUD.
 */
using System;
using System.Collections.Generic;
using Match3Level;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Engine
{
    public abstract class LevelLogic
    {
        /// <summary>Energy a full bar needs when the level's balance gives none.</summary>
        public const int DEFAULT_ENERGY_LIMIT = 20;

        public readonly int levelNum;
        public readonly FieldData fieldData;
        public readonly LevelBalance balance;

        public int movesLeft;
        public float timeLeft;
        public bool timeLimited;
        public int energy;
        public int energyLimit;

        /// <summary>Raised with the amount each time energy is collected.</summary>
        public event UnityAction<int> OnCollectEnergy;

        /// <summary>When set, a full energy bar may only pick slots for which it is true.</summary>
        public Func<Slot, bool> SpentEnergyExternalPredicate;

        public LevelAnalyticsCollector AnalyticsCollector { get; private set; }

        private int _jamSpawned;
        private int _movesMade;
        private int _lizardsSpawned;

        protected LevelLogic(int levelNum, FieldData fieldData, LevelBalance balance)
        {
            this.levelNum = levelNum;
            this.fieldData = fieldData;
            this.balance = balance;
            AnalyticsCollector = new LevelAnalyticsCollector(levelNum);
            timeLimited = balance != null && balance.timeLimit > 0;
            timeLeft = timeLimited ? balance.timeLimit : 0f;
            movesLeft = balance != null ? balance.movesLimit : 0;
            energyLimit = balance != null && balance.toLightningEnough > 0 ? balance.toLightningEnough : DEFAULT_ENERGY_LIMIT;
        }

        /// <summary>Shows the level on the HUD and reports its start.</summary>
        public virtual void Start()
        {
            HUDController.ResetToInitialState();
            if (LevelLoadController.SequenceMode != LevelSequenceMod.None)
            {
                HUDController.SetSeqLevelNum(LevelLoadController.CurrSequenceNum, LevelLoadController.CurrSequenceLength);
            }
            else
            {
                HUDController.SetLevelNum(levelNum);
            }
            HUDController.SetTimeLimitMode(timeLimited);
            if (timeLimited)
            {
                HUDController.SetTimeLeft(timeLeft);
            }
            else
            {
                HUDController.SetMovesCount(movesLeft);
            }
            HUDController.SetScore(0, 0f);
            AnalyticsCollector.OnLevelStart();
        }

        public abstract void Collect(CollectItemData data);

        public abstract bool IsComplete();

        /// <summary>No moves or no time left.</summary>
        public bool IsFailed()
        {
            return timeLimited ? timeLeft <= 0f : movesLeft <= 0;
        }

        public void CollectEnergy(int amount, ChipBehaviour source)
        {
            if (amount <= 0)
            {
                return;
            }
            energy += amount;
            HUDController.SetScore(energy, Mathf.Clamp01((float)energy / energyLimit));
            if (OnCollectEnergy != null)
            {
                OnCollectEnergy(amount);
            }
        }

        public void ApplyGoods(ExtraMoves goods)
        {
            if (timeLimited)
            {
                timeLeft += goods.Count;
                HUDController.SetTimeLeft(timeLeft);
            }
            else
            {
                movesLeft += goods.Count;
                HUDController.SetMovesCount(movesLeft);
            }
        }

        /// <summary>A player move was made.</summary>
        public virtual void OnMove()
        {
            _movesMade++;
            if (!timeLimited)
            {
                movesLeft = Mathf.Max(0, movesLeft - 1);
                HUDController.SetMovesCount(movesLeft);
            }
        }

        public void UpdateTime(float deltaTime)
        {
            if (!timeLimited || timeLeft <= 0f)
            {
                return;
            }
            timeLeft = Mathf.Max(0f, timeLeft - deltaTime);
            HUDController.SetTimeLeft(timeLeft);
        }

        /// <summary>The board settled after a move: a full energy bar makes its rainbow, lizards appear.</summary>
        public virtual void OnTurnEnd()
        {
            SpendEnergy();
            SpawnLizards();
        }

        private void SpendEnergy()
        {
            while (energy >= energyLimit)
            {
                Slot slot = FieldAssistant.main.GetRandomSlot(IsPlainChipSlot, SpentEnergyExternalPredicate);
                if (slot == null || (SpentEnergyExternalPredicate != null && !SpentEnergyExternalPredicate(slot)))
                {
                    return;
                }
                energy -= energyLimit;
                FieldAssistant.main.AddRainbow(slot);
                HUDController.SetScore(energy, Mathf.Clamp01((float)energy / energyLimit));
            }
        }

        private void SpawnLizards()
        {
            JellyfishOptions o = fieldData != null ? fieldData.jellyfishOptions : null;
            if (o == null || PoolManager.Instance == null)
            {
                return;
            }
            int onField = CountOnField<Lizard>();
            int due = _movesMade < o.bornMovesCount ? 0 : 1 + (o.rebornMovesCount > 0 ? (_movesMade - o.bornMovesCount) / o.rebornMovesCount : 0);
            int max = o.maxOnField > 0 ? o.maxOnField : 1;
            while (_lizardsSpawned < due && onField < max)
            {
                Slot slot = FieldAssistant.main.GetRandomSlot(IsPlainChipSlot, null);
                if (slot == null)
                {
                    return;
                }
                int color = slot.GetChip().id;
                FieldAssistant.main.AddPooled(slot, PoolManager.Instance.Lizard_Pools[color]);
                _lizardsSpawned++;
                onField++;
            }
        }

        /// <summary>Makes the new chip of a generator slot.</summary>
        public void FillGenerator(Slot slot)
        {
            CarryChips jam = fieldData != null ? fieldData.carryChips : null;
            if (jam != null && _jamSpawned < jam.total && CountOnField<Juice>() < Mathf.Max(1, jam.max) && UnityEngine.Random.Range(0, 100) < jam.chance)
            {
                _jamSpawned++;
                FieldAssistant.main.AddPooled(slot, PoolManager.Instance.Juice_Pool);
                return;
            }
            TrashChips trash = fieldData != null ? fieldData.trashChips : null;
            if (trash != null && CountOnField<Acorn>() < trash.max && UnityEngine.Random.Range(0, 100) < trash.chance)
            {
                FieldAssistant.main.AddPooled(slot, PoolManager.Instance.Acorn_Pool);
                return;
            }
            FieldAssistant.main.GetNewSimpleChip(slot, ChipSet.GetRandomChipId());
        }

        /// <summary>The chips on the board that are pieces of that kind.</summary>
        protected static int CountOnField<T>() where T : ChipBehaviour
        {
            int n = 0;
            foreach (Chip c in FieldAssistant.main.allChips)
            {
                if (c.GetComponent<T>() != null)
                {
                    n++;
                }
            }
            return n;
        }

        /// <summary>A slot with a plain colour chip that nothing holds and that may be replaced.</summary>
        protected static bool IsPlainChipSlot(Slot s)
        {
            Chip c = s.GetChip();
            return c != null && !s.IsLocked() && c.IsMatchable() && !c.lockReplace && c.GetComponent<Berry>() != null;
        }
    }
}
