/*
 * Base for all rewards. It holds an amount and declares the ReceiveReward hook each kind
 * implements, plus hooks for the UI prefab name and text and for extra XML parameters. Its factory
 * turns a RewardType and an amount into the matching reward object, and RewardsList builds its
 * rewards through that factory.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// Базовый класс для всех наград
/// </summary>
public abstract class BaseReward
{
    #region поля
    /// <summary>
    /// Количество
    /// </summary>
    protected int _amount;
    #endregion

    #region публичные

    /// <summary>
    /// The parameterless constructor leaves the amount at 0; the rewards keyed by an id use it.
    /// </summary>
    public BaseReward() : this(0)
    {

    }

    public BaseReward(int amount)
    {
        _amount = amount;
    }

    public int GetAmount()
    {
        return _amount;
    }

    /// <summary>
    /// Выдать награду
    /// </summary>
    public abstract void ReceiveReward();

    /// <summary>
    /// Метод создания награды как объекта соответственно типу
    /// </summary>
    public static BaseReward CreateRewardByType(RewardType rewardType, int amount)
    {
        // Each booster type maps to a BoosterReward with the matching BoosterType. Any type
        // without a case, including unknown values, becomes a coins reward of the same amount.
        switch (rewardType)
        {
            case RewardType.Coins:
                return new CoinsReward(amount);
            case RewardType.BoosterHammer:
                return new BoosterReward(BoosterType.Hammer, amount);
            case RewardType.BoosterTwoBombs:
                return new BoosterReward(BoosterType.TwoBombs, amount);
            case RewardType.BoosterLightning:
                return new BoosterReward(BoosterType.Lightning, amount);
            case RewardType.BoosterDynamiteAndLightning:
                return new BoosterReward(BoosterType.DynamiteAndLightning, amount);
            case RewardType.LivesRefill:
                return new LivesRefillReward(amount);
            case RewardType.OneLiveRefill:
                return new OneLiveRefillReward(amount);
            case RewardType.RandomCoins:
                return new RandomCoinsReward(amount);
            default:
                return new CoinsReward(amount);
        }
    }

    /// <summary>
    /// Возвращает имя префаба иконки необходимого для UI
    /// </summary>
    public abstract string GetUIPrefabName();

    /// <summary>
    /// Имя префаба для иконки награды которая используется в магазине
    /// </summary>
    public virtual string GetUIPrefabNameSpecialOffers()
    {
        return GetUIPrefabName();
    }

    /// <summary>
    /// Возвращает текст, который нужно отобразить на иконке награды на UI
    /// </summary>
    public virtual string GetUIText()
    {
        // The count is shown only when it is above one, so amounts of 0 and 1 show no number.
        // Example: 5 shows "5", and 1 shows nothing.
        return (_amount > 1) ? _amount.ToString() : string.Empty;
    }

    /// <summary>
    /// Вычитываем дополнительные параметры у конкретной награды в xml-файле
    /// </summary>
    public virtual bool ReadAdditionalParamsFromXml(XmlReader subtree)
    {
        // Returns true by default, so kinds without extra XML attributes accept the subtree as it
        // is.
        return true;
    }

    /// <summary>
    /// Returns true by default; kinds that the player can already own override this to refuse
    /// granting them twice.
    /// </summary>
    public virtual bool IsReceivableFromDCh()
    {
        return true;
    }
    #endregion
}
