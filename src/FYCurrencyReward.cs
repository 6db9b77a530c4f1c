/// <summary>
/// Holds a reward amount through the base constructor.
/// </summary>
public class FYCurrencyReward : BaseReward
{
    #region публичные

    public FYCurrencyReward(int amount) : base(amount)
    {

    }

    public override void ReceiveReward()
    {
        throw new System.NotImplementedException();
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    #endregion
}
