/*
 * Models a pet's feeding cycle. Feeding moves the pet from NeedEat to BetweenEating until
 * EatingCount meals are reached, then to GetReward. Taking the reward resets the count and draws
 * one item from a weighted list read from XML. RecalculateTimer rebuilds the state from the saved
 * meal time and count, and PetCharacter watches the timer while the game runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Assets.Scripts.Core;
using UnityEngine;


public class PetAnimal : BaseLockedObject
{
    public enum EatState
    {
        Unlocked,
        BetweenEating,
        NeedEat,
        GetReward,
    }

    public bool WasBorn { get; set; }
    public Vector3 StartPosition;
    public int EatingCount;
    /// <summary>
    /// Seconds between meals; LastEatTime is a timestamp from DateTimeUtils.
    /// </summary>
    public int TimeBetweenEating;
    public int LastEatTime;
    public int CurrentEatingCount;
    public EatState CurrentEatState;
    public List<RewardWithWeight> PetAnimalRewards;

    public void ReadPetRewards(XmlReader reader)
    {
        PetAnimalRewards = new List<RewardWithWeight>();

        // Reads each rewardwithweight element after the reader's position; the type attribute must
        // match a RewardType name, ignoring case.
        while (reader.ReadToFollowing("rewardwithweight"))
        {
            var weight = System.Convert.ToInt32(reader.GetAttribute("weight"));
            var amount = System.Convert.ToInt32(reader.GetAttribute("amount"));
            var rewardType = (RewardType)System.Enum.Parse(typeof(RewardType), reader.GetAttribute("type"), true);

            var reward = BaseReward.CreateRewardByType(rewardType, amount);
            var rewardWithWeight = new RewardWithWeight { reward = reward, weight = weight };
            PetAnimalRewards.Add(rewardWithWeight);
            reward.ReadAdditionalParamsFromXml(reader);
        }
    }

    internal void UnlockPetAndCreateCharacter()
    {
        Unlocked = true;

        CreatePetCharacter();        
        SetEatState(EatState.NeedEat);
    }

    private void CreatePetCharacter()
    {
        var addAction = new Assets.Scripts.Cutscene.ActionAddCharacter();
        addAction.characterName = CharacterName;
        addAction.characterPosition = StartPosition;
        addAction.Start();

        WasBorn = true;

        var character = GameController.Instance.GetCharacterByName(CharacterName) as PetCharacter;
        if (character != null)
        {
            character.AnimalPet = this;
            character.UpdatePetInfo();
        }
    }

    public int GetTimeBetweenEatingToHours()
    {
        // Whole hours, truncated: 5400 seconds gives 1.
        return TimeBetweenEating/60/60;
    }

    public void SetEatState(EatState state)
    {
        CurrentEatState = state;
    }

    public void GetFeedPet()
    {
        LastEatTime = DateTimeUtils.GetCurrentTime();
        CurrentEatingCount++;
        // Example: with EatingCount 3, the third meal moves the pet to GetReward instead of
        // BetweenEating.
        if (CurrentEatingCount >= EatingCount)
        {
            CurrentEatState = EatState.GetReward;
        }
        else
            SetEatState(EatState.BetweenEating);
    }

    public BaseReward TakePetReward()
    {
        LastEatTime = DateTimeUtils.GetCurrentTime();
        CurrentEatingCount = 0;
        SetEatState(EatState.BetweenEating);

        // Weighted draw: with weights 1, 3 and 6 the total is 10, and Random.Range returns 0 to 9.
        // A draw of 3 passes the running sum of 1, stops at 4 and picks the second reward. This
        // needs at least one positive weight, or Find returns null.
        var totalWeight = PetAnimalRewards.Sum(x => x.weight);
        var rndValue = Random.Range(0, totalWeight);
        var aggr = 0;
        var rewardWithWeight = PetAnimalRewards.Find(x =>
        {
            aggr += x.weight;
            return rndValue < aggr;
        });
        return rewardWithWeight.reward;
    }

    public void ApplyPetReward(BaseReward reward)
    {
        reward.ReceiveReward();
    }

    public void RecalculateTimer()
    {
        CurrentEatState = EatState.BetweenEating;

        // The checks run in order, so GetReward wins over NeedEat, and NeedEat wins over
        // BetweenEating.
        if (LastEatTime + TimeBetweenEating <= DateTimeUtils.GetCurrentTime())
        {
            CurrentEatState = EatState.NeedEat;
        }

        if (CurrentEatingCount >= EatingCount)
        {
            CurrentEatState = EatState.GetReward;
        }
    }
}
