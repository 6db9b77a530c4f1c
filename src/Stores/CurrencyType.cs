/*
 * How a special offer is paid: with real money through the store, with the game's coins, or as a
 * group of real-money packs.
 */
namespace Stores
{
    public enum CurrencyType
    {
        RealMoney,
        GameMoney,
        Group
    }
}
