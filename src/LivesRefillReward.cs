/// <summary>
/// Пополнение жизней
/// </summary>
public class LivesRefillReward : BaseReward
{
    public LivesRefillReward(int amount) : base(amount)
    {

    }

    public override void ReceiveReward()
    {
        // RefillHearts takes no count, so the stored amount has no effect on what the player gets.
        MonoSingleton<GameController>.Instance.RefillHearts();
    }

    public override string GetUIPrefabName()
    {
        return "lives_refill";
    }
}
