/*
 * The coin shop ("BankPopup"): shows the player's coins and sells the store products of
 * IapController, one buy button per product key. Closing it tells the opener, which usually tries
 * its coin purchase again.
 */
using TMPro;
using UnityEngine;

public class UIBankPopup : UIPopupWindow
{
    [SerializeField]
    private TMP_Text _coinsText;

    public override void OpenWindow()
    {
        base.OpenWindow();
        _coinsText.text = GameController.Instance.GetCoins().ToString();
    }

    public void OnBuyButtonClick(string productKey)
    {
        IAPProduct product = MonoSingleton<IapController>.Instance.ProductsStorage.GetProductByKey(productKey);
        if (product == null)
        {
            Debug.LogWarning("BankPopup: no product " + productKey);
            return;
        }
        MonoSingleton<IapController>.Instance.BuyProduct(product);
    }

    public void OnCloseButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Denied });
    }
}
