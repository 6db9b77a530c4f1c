/*
 * Buys a product through the Facebook canvas pay dialog and grants it directly in the pay
 * callback, without a server check.
 */
using Assets.Scripts.Server;
using Facebook.Unity;
using SimpleJSON;
using UnityEngine;

public static class FbPayments 
{
    public static void BuyProduct(ProductItem data)
    {
        string baseUrl = ConstantsNetwork.GetBaseURL();
        string url = baseUrl + "opengraph/" + data.LocalProductData.ProductKey + ".html";
        Debug.Log(url);
        
        // Rewards are granted and the sale reported only when the dialog is neither cancelled nor
        // failed and the raw result's response status equals completed.
        FacebookDelegate<IPayResult> OnPay = result =>
        {
            if (!result.Cancelled && result.Error == null)
            {
                bool success = false;
                JSONNode jsonRoot = JSONNode.Parse(result.RawResult);
                JSONClass response = jsonRoot["response"].AsObject;
                if (string.Compare(response["status"],"completed")==0)
                {
                    success = true;
                }

                if (!success) return;
                data.LocalProductData.RewardsList.ReceiveAllRewards();
                float val = data.LocalProductData.Price;
                // SaveMoney receives the product key, the price as text, USD, and the same price
                // text again.
                MonoSingleton<Server>.Instance.SaveMoney(data.LocalProductData.ProductKey,data.LocalProductData.Price.ToString(),"USD",val.ToString());

            }
        };
        
        FB.Canvas.Pay(url, "purchaseitem", 1, null, null, null, null, null, OnPay);
    }
}
