/*
 * Implements Facebook canvas payments, where buying opens the Facebook pay dialog but products are
 * granted only when a server check reports completed payments. InitializePaymentSystem must run
 * first: it stores the IapController, subscribes CheckPaymentsOnServer to the server's check event
 * and starts a check, and every pay dialog result schedules another check. The _payments
 * dictionary records each granted payment id, so a payment reported by several checks is granted
 * once; GetConsumedOnClientPaymentIds exposes ids still marked ConsumedOnClient.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Server;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;
using Object = UnityEngine.Object;

public class FBPaymentSystem : IPaymentSystem
{
    private IapController _iapController;
    /// <summary>
    /// Entries are added but never removed here, so ids stay deduplicated for this object's
    /// lifetime.
    /// </summary>
    private Dictionary<string, FBPayment> _payments = new Dictionary<string, FBPayment>();

    public void InitializePaymentSystem(IapController iapController)
    {
        _iapController = iapController;
        _iapController.OnPaymentSystemInitialized();
        
        // Subscribing before CheckServer lets the result of this first check reach
        // CheckPaymentsOnServer.
        MonoSingleton<Server>.Instance.OnCheckServer += CheckPaymentsOnServer;
        MonoSingleton<Server>.Instance.CheckServer();
    }
    
    public bool IsInitialized()
    {
        return _iapController != null;
    }

    public void BuyProduct(IAPProduct iapProduct)
    {
        // Assumes the product is an FBProduct; key pack5 gives the page <base URL>fb/pack5.html,
        // the form GetProductIdFromUrl reverses.
        FBProduct fbProduct = iapProduct as FBProduct;

        string baseUrl = ConstantsNetwork.GetBaseURL();
        string url = baseUrl + "fb/" + fbProduct.FBKey + ".html";
        
        // Whatever the outcome, the server is rechecked after a delay; granting happens there, so
        // this callback only shows the thank-you window on an uncancelled, error-free payment.
        FacebookDelegate<IPayResult> OnPay = result =>
        {
            MonoSingleton<Server>.Instance.DelayedCheckServer(2f);
            if (!result.Cancelled && result.Error == null)
            {
                _iapController.ShowThankForPurchaseWindow();
            }
        };
        
        FB.Canvas.Pay(url, "purchaseitem", 1, null, null, null, null, null, OnPay);
    }

    public void OnPaymentsConsumedOnServer()
    {
        foreach (KeyValuePair<string,FBPayment> paymentPair in _payments)
        {
            FBPayment payment = paymentPair.Value;
            if (payment.Status == FBPaymentStatus.WaitingForServer)
            {
                payment.Status = FBPaymentStatus.ConsumedOnServer;
                Debug.LogWarningFormat("FB payment proccessed on server (id: {0})", payment.Id);
            }
        }
    }
    
    public void CheckPaymentsOnServer(JSONArray paymentsData)
    {
        if (paymentsData == null) return;
        if (paymentsData.Count == 0) return;
        
        Debug.Log(paymentsData.Count);

        for (int i = 0; i < paymentsData.Count; i++)
        {
            string status = paymentsData[i]["status"];
            
            // Entries whose status is not completed are ignored, including those without a status.
            if (string.Compare(status, "completed") != 0) continue;
            
            string paymentId = paymentsData[i]["id"];
            bool isNotEmpty = !string.IsNullOrEmpty(paymentId);
            // AddPayment runs only for a non-empty id and returns false for a known id, so a
            // payment repeated across checks, or one without an id, grants nothing.
            bool notWasAdded = isNotEmpty && AddPayment(paymentId);

            if (!notWasAdded) continue;
            
            bool testing = paymentsData[i]["test"].AsInt == 1;
            JSONArray items = paymentsData[i]["items"].AsArray;

            for (int j = 0; j < items.Count; j++)
            {
                string fbProductId = GetProductIdFromUrl(items[j]["product"]);
                int quantity = items[j]["quantity"].AsInt;

                FBProduct fbProduct = _iapController.ProductsStorage.GetFbProductByFBKey(fbProductId);
                
                Debug.LogWarningFormat("FB payment received (id: {0}, product: {1}, quantity: {2})", fbProductId, fbProduct, quantity);

                // Each unit is granted separately: quantity 3 calls OnProductPurchased three times
                // with the same payment id.
                for (int q = 0; q < quantity; q++)
                {
                    OnProductPurchased(fbProduct, paymentId, testing);
                }
            }
        }
        
        // Saves once after the loop, even when every entry was skipped.
        MonoSingleton<StorageController>.Instance.SaveAll(false);
    }

    /// <summary>
    /// Grants one unit through the controller with USD MetaData built from PriceUSD, then reports
    /// it to Facebook unless testing, and to analytics with the testing flag.
    /// </summary>
    private void OnProductPurchased(IAPProduct iapProduct, string paymentId, bool testing)
    {
        float price = iapProduct.PriceUSD;
        
        MetaData metaData = new MetaData
        {
            localizedPrice = price.ToString(),
            currencyCode = "USD"
        };
        
        _iapController.OnProductPurchased(iapProduct, metaData);

        Dictionary<string, object> purchaseParameters = new Dictionary<string, object>();
        purchaseParameters.Add("fb_level", MonoSingleton<StorageController>.Instance.Progress.Match3Level);
        purchaseParameters.Add("itemId", iapProduct.Key);

        if (!testing)
        {
            FB.LogPurchase(price, "USD", purchaseParameters);

            try
            {
                // The event name ends with the key's last character, so key pack5 logs
                // purchased_coint_pack_5; an empty key makes Substring throw, which the empty
                // catch absorbs so only this event is lost.
                string subString = iapProduct.Key.Substring(iapProduct.Key.Length - 1, 1);
                Dictionary<string, object> purchaseParameters1 = purchaseParameters;
                FB.LogAppEvent("purchased_coint_pack_" + subString, null, purchaseParameters1);
            }
            catch
            {
            }
        }

        if (AnalyticsController.HasInstance)
        {
            AnalyticsController.Instance.TrackFBPurchase(iapProduct.Key, paymentId, price, testing);
        }
    }

    /// <summary>
    /// Strips .html, then fb/, then the base URL wherever they occur, so &lt;base
    /// URL&gt;fb/pack5.html yields pack5 as long as those substrings appear nowhere else in the
    /// URL.
    /// </summary>
    private string GetProductIdFromUrl(string url)
    {
        string replace1 = ".html";
        string replace2 = "fb/";
        string baseUrl = ConstantsNetwork.GetBaseURL();

        return url.Replace(replace1, string.Empty).Replace(replace2, string.Empty).Replace(baseUrl, string.Empty);
    }
    
    public bool IsRestorePurchasesRequired()
    {
        return false;
    }

    public void RestorePurchases()
    {
        // not required
    }

    public IAPProduct CreateProductByStoreData(JSONNode jsonClass)
    {
        return new FBProduct(jsonClass);
    }

    public IAPProduct CreateProductBySpecialOffer(ISpecialOfferProduct specialOfferProduct)
    {
        return new FBProduct(specialOfferProduct);
    }

    private bool AddPayment(string id)
    {
        // New ids start as ConsumedOnClient and return true; a known id is left unchanged and
        // returns false.
        if (!_payments.ContainsKey(id))
        {
            _payments.Add(id, new FBPayment(id));
            _payments[id].Status = FBPaymentStatus.ConsumedOnClient;
            
            return true;
        }
        
        return false;
    }

    public IEnumerable<string> GetConsumedOnClientPaymentIds()
    {
        foreach (var paymentPair in _payments)
        {
            var payment = paymentPair.Value;

            if (payment.Status == FBPaymentStatus.ConsumedOnClient)
            {
                yield return paymentPair.Key;
            }
        }
    }
}
