/*
 * The reward kinds that data names (reward lists in JSON, pet and mail rewards in XML); the names
 * are parsed ignoring case, and BaseReward.CreateRewardByType turns each into its reward object.
 */
public enum RewardType
{
    Coins,
    BoosterHammer,
    BoosterTwoBombs,
    BoosterLightning,
    BoosterDynamiteAndLightning,
    LivesRefill,
    OneLiveRefill,
    RandomCoins
}
