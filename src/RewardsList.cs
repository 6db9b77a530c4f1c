/*
 * Builds rewards from a JSON array whose elements each hold an id, matched to a RewardType name
 * ignoring case, and an amount. ReceiveAllRewards grants them in list order.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class RewardsList
{
    // PUBLIC FIELDS
    public List<BaseReward> Rewards;


    // PUBLIC METHODS
    public RewardsList(JSONArray rewardsJSON)
    {
        Rewards = new List<BaseReward>();
        for (int i = 0, iMax = rewardsJSON.Count; i < iMax; i++)
        {
            // An id that is not a RewardType name makes Enum.Parse throw, and a non-numeric amount
            // makes int.Parse throw; either aborts the whole list.
            RewardType rewardType = (RewardType)System.Enum.Parse(typeof(RewardType), rewardsJSON[i]["id"], true);
            int amount = int.Parse(rewardsJSON[i]["amount"]);

            BaseReward newReward = BaseReward.CreateRewardByType(rewardType, amount);
            Rewards.Add(newReward);
        }
    }

    public void ReceiveAllRewards()
    {
        Rewards.ForEach(x => x.ReceiveReward());
    }

    public CoinsReward GetCoinsReward()
    {
        // Returns the first coins reward, or null if the list has none.
        return (Rewards.FirstOrDefault(x => x is CoinsReward)) as CoinsReward;
    }
}
