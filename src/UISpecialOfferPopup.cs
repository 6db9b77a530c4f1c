/*
 * The window of one special offer ("SpecialOfferPopup"), opened by SpecialOffersController: old and
 * new price and the discount label, and for a group offer one element per pack, copied from the
 * pack template. The buy button closes the window as accepted and uses the offer (coins are spent,
 * or the purchase starts); the close button closes it as denied.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UISpecialOfferPopup : UIPopupWindow
{
    [SerializeField]
    private TMP_Text _oldPriceText;
    [SerializeField]
    private TMP_Text _newPriceText;
    [SerializeField]
    private TMP_Text _percentText;
    [SerializeField]
    private Transform _miniPacksRoot;
    [SerializeField]
    private UISpecialOfferElement _miniPackTemplate;

    private List<UISpecialOfferElement> _miniPackElements = new List<UISpecialOfferElement>();

    public SpecialOffer Offer { get; private set; }

    public void SetData(SpecialOffer offer)
    {
        Offer = offer;
        _oldPriceText.text = offer.GetLocalizedOldPriceText();
        _newPriceText.text = offer.GetLocalizedNewPriceText();
        _percentText.text = offer.GetPercentText();

        _miniPackTemplate.gameObject.SetActive(false);
        _miniPackElements.ForEach(x => Destroy(x.gameObject));
        _miniPackElements.Clear();

        CombinedSpecialOffer combinedOffer = offer as CombinedSpecialOffer;
        if (combinedOffer != null)
        {
            foreach (SpecialOfferMiniPack miniPack in combinedOffer.miniPacks)
            {
                UISpecialOfferElement element = Instantiate(_miniPackTemplate, _miniPacksRoot);
                element.gameObject.SetActive(true);
                element.SetData(miniPack);
                _miniPackElements.Add(element);
            }
        }
    }

    public void OnBuyButtonClick()
    {
        SpecialOffer offer = Offer;
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Accepted });
        offer.Use();
    }

    public void OnCloseButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Denied });
    }
}
