/// <summary>
/// Награда-пополнение жизней
/// </summary>
public class OneLiveRefillReward : BaseReward
{
    public OneLiveRefillReward(int amount) : base(amount)
    {

    }

    public override string GetUIPrefabName()
    {
        return "oneliverefill";
    }

    public override void ReceiveReward()
    {
        // Adds exactly the stored amount of hearts, unlike LivesRefillReward, which refills
        // whatever the amount.
        MonoSingleton<GameController>.Instance.AddHearts(GetAmount());
    }
}
