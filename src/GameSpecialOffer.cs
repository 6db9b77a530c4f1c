/*
 * Defines a special offer paid in coins. Its old and new prices are parsed from the offer JSON and
 * shown as plain numbers.
 */
using System;
using SimpleJSON;

public class GameSpecialOffer : SpecialOffer
{
    public int PreviousPrice { get; set; }

    public int Price { get; set; }

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);
        // Both prices are read as strings and parsed; non-numeric text makes Convert.ToInt32
        // throw.
        PreviousPrice = Convert.ToInt32((string) json["previousPrice"]);
        Price = Convert.ToInt32((string) json["price"]);
    }

    public override string GetLocalizedOldPriceText()
    {
        return PreviousPrice.ToString();
    }

    public override string GetLocalizedNewPriceText()
    {
        return Price.ToString();
    }

    /// <summary>
    /// If the coins can be spent, this grants every reward, saves, and reports the purchase to
    /// analytics when that controller exists. Otherwise it opens the bank popup and shows this
    /// offer again, whatever the popup's outcome.
    /// </summary>
    public override void Use()
    {
        if (MonoSingleton<GameController>.Instance.TrySpendCoins(Price))
        {
            RewardsList.ReceiveAllRewards();
            MonoSingleton<Assets.Scripts.Core.StorageController>.Instance.SaveAll(false);
            if (MonoSingleton<AnalyticsController>.HasInstance)
            {
                MonoSingleton<AnalyticsController>.Instance.TrackSpecialOfferPurchase(this);
            }
        }
        else
        {
            UIBankPopup window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            window.OpenPopup(OnBankPopupCallback);
        }
    }

    private void OnBankPopupCallback(PopupCallbackParameters parameters)
	{
        MonoSingleton<GameController>.Instance.SpecialOffers.ShowSpecialOffer(this);
	}

}
