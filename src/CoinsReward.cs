/// <summary>
/// Награда-монеты
/// </summary>
public class CoinsReward : BaseReward
{
    public CoinsReward(int amount) : base(amount)
    {

    }

    public override void ReceiveReward()
    {
        // Grants the full amount through AddRewardCoins, and the icon prefab is always coins.
        MonoSingleton<GameController>.Instance.AddRewardCoins(_amount);
    }

    public override string GetUIPrefabName()
    {
        return "coins";
    }
}
