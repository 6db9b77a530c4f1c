/*
 * One mail the game can send: its id, the popup prefab that shows it (under
 * Resources/MailWindows/) and the rewards that claiming it grants.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class Mail
{
    private List<BaseReward> _rewards = new List<BaseReward>();

    public string Id { get; private set; }

    public string PrefabName { get; private set; }

    /// <summary>
    /// Reads a &lt;mail id prefab&gt; element and its &lt;reward type amount&gt; children (type is a
    /// RewardType name; kinds with extra attributes, such as mincoins/maxcoins, read them too).
    /// </summary>
    public void ReadXml(XmlReader subtree)
    {
        subtree.MoveToContent();
        Id = subtree.GetAttribute("id");
        PrefabName = subtree.GetAttribute("prefab");
        while (subtree.ReadToFollowing("reward"))
        {
            RewardType rewardType = (RewardType)Enum.Parse(typeof(RewardType), subtree.GetAttribute("type"), true);
            BaseReward reward = BaseReward.CreateRewardByType(rewardType, Convert.ToInt32(subtree.GetAttribute("amount")));
            reward.ReadAdditionalParamsFromXml(subtree);
            _rewards.Add(reward);
        }
        subtree.Close();
    }

    /// <summary>
    /// Grants every reward of the mail in the order the data lists them.
    /// </summary>
    public void ReceiveAllRewards()
    {
        _rewards.ForEach(x => x.ReceiveReward());
    }
}
