/*
 * Sells the game's real-money products. On creation it reads the store products from
 * StoreProductsData ({"products":[{"key","price","rewards":[{"id","amount"}]}]}), builds them
 * through the payment system (the Facebook canvas payment) and initialises that system, which asks
 * the game server for completed payments. Special-offer packs are added as products by
 * SpecialOffersController. A completed payment reaches OnProductPurchased, which grants the
 * product's rewards and records it in IAPHistory (which saves). After each payment check the ids of
 * the payments granted here are reported to the game server (Server.RequestWithAuth method
 * "payments.consume", data {"ids":[payment id, ...]} -> {}), which then stops listing them in
 * "payments.check", so none is granted twice.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using SimpleJSON;
using UnityEngine;

public class IapController : MonoSingleton<IapController>
{
    private const string CONSUME_PAYMENTS = "payments.consume";

    private IPaymentSystem _paymentSystem;

    public IAPProductsStorage ProductsStorage { get; private set; }

    protected override void Init()
    {
        base.Init();
        ProductsStorage = new IAPProductsStorage();
        _paymentSystem = new FBPaymentSystem();

        JSONArray products = JSONNode.Parse(ResourceManager.GetProductData().text)["products"].AsArray;
        for (int i = 0; i < products.Count; i++)
        {
            ProductsStorage.Add(_paymentSystem.CreateProductByStoreData(products[i]));
        }

        _paymentSystem.InitializePaymentSystem(this);
        // Added after the payment system's own handler, so it runs once the payments are granted.
        MonoSingleton<Server>.Instance.OnCheckServer += ReportConsumedPayments;
    }

    protected override void OnDestroy()
    {
        if (MonoSingleton<Server>.HasInstance)
        {
            MonoSingleton<Server>.Instance.OnCheckServer -= ReportConsumedPayments;
        }
        base.OnDestroy();
    }

    public bool IsInitialized()
    {
        return _paymentSystem.IsInitialized();
    }

    public void OnPaymentSystemInitialized()
    {
        if (_paymentSystem.IsRestorePurchasesRequired())
        {
            _paymentSystem.RestorePurchases();
        }
    }

    /// <summary>
    /// Registers a special-offer pack as a product of the payment system and hands it the product.
    /// </summary>
    public IAPProduct AddSpecialOfferProduct(ISpecialOfferProduct specialOfferProduct)
    {
        IAPProduct product = _paymentSystem.CreateProductBySpecialOffer(specialOfferProduct);
        ProductsStorage.Add(product);
        specialOfferProduct.Product = product;
        return product;
    }

    public void BuyProduct(IAPProduct product)
    {
        _paymentSystem.BuyProduct(product);
    }

    public void OnProductPurchased(IAPProduct product, MetaData metaData)
    {
        Debug.Log("Product purchased: " + product.Key + " for " + metaData.localizedPrice + " " + metaData.currencyCode);
        product.Rewards.ReceiveAllRewards();
        StorageController.Instance.IAPHistory.AddNewPurchase(product.HistoryKey, product.PriceUSD, product.OfferVersion);

        if (GameController.Instance.SpecialOffers != null)
        {
            GameController.Instance.SpecialOffers.UpdateSpecialOfferNotificationOnDefaultLocation();
        }
    }

    public void ShowThankForPurchaseWindow()
    {
        UIGameInfoWindow window = UIMainController.Instance.GetWindow<UIGameInfoWindow>("GameInfo");
        window.OpenPopup(x => { });
        window.ShowTextBox("ThankForPurchase");
    }

    /// <summary>
    /// Tells the server which of the listed payments were granted on this client.
    /// </summary>
    private void ReportConsumedPayments(JSONArray paymentsData)
    {
        FBPaymentSystem fbPaymentSystem = _paymentSystem as FBPaymentSystem;
        if (fbPaymentSystem == null || paymentsData == null)
        {
            return;
        }

        HashSet<string> listed = new HashSet<string>();
        for (int i = 0; i < paymentsData.Count; i++)
        {
            listed.Add(paymentsData[i]["id"]);
        }
        List<string> consumed = fbPaymentSystem.GetConsumedOnClientPaymentIds().Where(listed.Contains).ToList();
        if (consumed.Count == 0)
        {
            return;
        }

        JSONObject ids = new JSONObject(JSONObject.Type.ARRAY);
        consumed.ForEach(x => ids.Add(x));
        JSONObject json = new JSONObject();
        json.AddField("ids", ids);
        MonoSingleton<Server>.Instance.RequestWithAuth(CONSUME_PAYMENTS, json, (response, error) =>
        {
            if (string.IsNullOrEmpty(error))
            {
                fbPaymentSystem.OnPaymentsConsumedOnServer();
            }
            else
            {
                Debug.LogWarning("Payments not consumed on the server: " + error);
            }
        });
    }
}
