/*
 * The "GetMoreLives" popup, shown when the player is out of hearts. It offers a full refill for
 * coins (GameSettings.oneHeartPrice per missing heart; without enough coins the bank opens) and,
 * when an ad unit is available for the no-lives location, a rewarded video worth a life. Buying, or
 * the ad's reward once it has arrived (AdsController.OnAdViewed tells the open windows), closes it as
 * accepted, so the opener can try again; closing it is a denial.
 */
using TMPro;
using UnityEngine;

public class UIMoreLivesPopUp : UIPopupWindow
{
    public TMP_Text priceTextElement;
    public GameObject adButton;

    /// <summary>Set while this popup's ad is on; the reward has arrived once the ads controller has no pending unit.</summary>
    private bool _waitingForAd;

    public override void OpenWindow()
    {
        base.OpenWindow();
        _waitingForAd = false;
        priceTextElement.text = GetRefillPrice().ToString();
        adButton.SetActive(IsAdAvailable());
    }

    public void OnBuyButtonClick()
    {
        int price = GetRefillPrice();
        if (GameController.Instance.TrySpendCoins(price))
        {
            if (AnalyticsController.HasInstance)
            {
                AnalyticsController.Instance.TrackLivesRefillForCoins(price);
            }
            GameController.Instance.RefillHearts();
            CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
        }
        else
        {
            UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup").OpenPopup(x => { });
        }
    }

    public void OnAdButtonClick()
    {
        AdUnit unit;
        AdsController ads = GameController.Instance.Ads;
        if (ads != null && ads.IsAdAvailable(AdLocation.NoLives, out unit))
        {
            _waitingForAd = true;
            ads.ShowAd(unit, AdLocation.NoLives);
        }
    }

    public override void ReceiveUIEvents(UIEventsArgs args)
    {
        if (_waitingForAd && args.eventType == UIEventType.AdsUpdated && GameController.Instance.Ads.CurrentUnit == null)
        {
            _waitingForAd = false;
            CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted });
        }
    }

    public void OnCloseButtonClick()
    {
        CloseWindow(new PopupCallbackParameters { CallbackType = PopupCallbackType.Denied });
    }

    private int GetRefillPrice()
    {
        GameSettings settings = ResourceManager.GetGameSettings();
        int missing = Mathf.Max(0, settings.maxHearts - GameController.Instance.GetHearts());
        return missing * settings.oneHeartPrice;
    }

    private bool IsAdAvailable()
    {
        return GameController.Instance.Ads != null && GameController.Instance.Ads.IsAdAvailable(AdLocation.NoLives);
    }
}
