/// <summary>
/// Награда-бустер
/// </summary>
public class BoosterReward : BaseReward
{
    #region поля
    /// <summary>
    /// Тип бустера
    /// </summary>
    private BoosterType _boosterType;
    #endregion

    #region публичные
    /// <summary>
    /// Конструктор с параметрами
    /// </summary>
    public BoosterReward(BoosterType boosterType, int amount) : base(amount)
    {
        // The type is fixed at construction, and the amount goes to the base class.
        _boosterType = boosterType;
    }

    public override void ReceiveReward()
    {
        MonoSingleton<GameController>.Instance.AddBooster(_boosterType, _amount);
    }

    /// <summary>
    /// The prefab name is the enum name in lowercase, and the shop variant adds a booster_ prefix;
    /// for example, Hammer gives hammer and booster_hammer.
    /// </summary>
    public override string GetUIPrefabName()
    {
        return _boosterType.ToString().ToLower();
    }
	
	public override string GetUIPrefabNameSpecialOffers()
    {
        return "booster_" + _boosterType.ToString().ToLower();
    }
    #endregion
}
