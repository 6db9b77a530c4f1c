/*
 * Maps a price-type string to a CurrencyType, ignoring case: "$" means real money, "coins" game
 * money and "group" a group offer. Any other string falls back to real money.
 */
using UnityEngine;
using SimpleJSON;
using Stores;

public static class CurrencyTypeExtensions
{
    public static CurrencyType GetCurrencyType(string typeString)
    {
        CurrencyType type;
        if (!_currencyTypes.TryGetValue(typeString.ToLower(), out type))
        {
            type = CurrencyType.RealMoney;
        }
        return type;
    }

    private static readonly System.Collections.Generic.Dictionary<string, CurrencyType> _currencyTypes = new System.Collections.Generic.Dictionary<string, CurrencyType>()
    {
        {"$", CurrencyType.RealMoney},
        {"coins", CurrencyType.GameMoney},
        {"group", CurrencyType.Group},
    };
}
