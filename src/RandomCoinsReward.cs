/*
 * Grants a random number of coins between two bounds read from XML attributes; the constructor's
 * amount is stored but plays no part in the grant.
 */
using UnityEngine;
using System.Xml;

public class RandomCoinsReward : BaseReward
{
    #region поля
    private int _minCoins;
    private int _maxCoins;
    #endregion

    #region публичные
    /// <summary>
    /// Конструктор с параметрами
    /// </summary>
    public RandomCoinsReward(int amount) : base(amount)
    {

    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    public override void ReceiveReward()
    {
        // Random.Range with int arguments excludes the upper bound, so the +1 makes maxcoins
        // reachable. Example: mincoins 10 and maxcoins 20 give 10 to 20 inclusive.
        int amount = Random.Range(_minCoins, _maxCoins + 1);
        MonoSingleton<GameController>.Instance.AddRewardCoins(amount);
    }

    public override bool ReadAdditionalParamsFromXml(XmlReader subtree)
    {
        // A missing attribute comes back as null, which converts to 0.
        _minCoins = System.Convert.ToInt32(subtree.GetAttribute("mincoins"));
        _maxCoins = System.Convert.ToInt32(subtree.GetAttribute("maxcoins"));
        return base.ReadAdditionalParamsFromXml(subtree);
    }
    #endregion
}
