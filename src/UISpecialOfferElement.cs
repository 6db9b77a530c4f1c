/*
 * One real-money pack of a group offer in the offer window: its price, a sold-out mark, and a buy
 * button that buys the pack through IapController unless it is sold out.
 */
using TMPro;
using UnityEngine;

public class UISpecialOfferElement : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _priceText;
    [SerializeField]
    private GameObject _soldOutMark;

    public SpecialOfferMiniPack MiniPack { get; private set; }

    public void SetData(SpecialOfferMiniPack miniPack)
    {
        MiniPack = miniPack;
        _priceText.text = miniPack.GetLocalizedPriceText();
        _soldOutMark.SetActive(miniPack.IsSoldOut());
    }

    public void OnBuyButtonClick()
    {
        if (!MiniPack.IsSoldOut())
        {
            MiniPack.Buy();
        }
    }
}
