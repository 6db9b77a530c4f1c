/*
 * Unwraps a receipt in three JSON layers: the outer object gives TransactionID and Payload, the
 * Payload string holds json and signature, and the json string is parsed again for orderId. Each
 * value is logged as it is read.
 */
using SimpleJSON;
using UnityEngine;

public class GoogleReceipt
{
    public string Payload { get; private set; }
    public string JSON { get; private set; }
    public string Signature { get; private set; }
    public string TransactionId { get; private set; }

    public string OrderId { get; private set; }
    
    public GoogleReceipt(string receiptString)
    {
        JSONNode jsonRoot = JSONNode.Parse(receiptString);
        
        string store = jsonRoot["Store"];
        Debug.Log("Store: " + store);
        
        TransactionId = jsonRoot["TransactionID"];
        Debug.Log("TransactionID: " + TransactionId);
        
        Payload = jsonRoot["Payload"];
        Debug.Log("Payload: " + Payload);
        
        JSONNode payloadRoot = JSONNode.Parse(Payload);
        
        JSON = payloadRoot["json"];
        Debug.Log("JSON: " + JSON);
        
        Signature = payloadRoot["signature"];
        Debug.Log("Signature: " + Signature);
        
        JSONNode payloadJSON = JSONNode.Parse(payloadRoot["json"]);
        
        OrderId = payloadJSON["orderId"];
        Debug.Log("OrderId: " + OrderId);
    }

    public bool IsTestPurchase()
    {
        // A missing or empty orderId is what marks a purchase as a test.
        return string.IsNullOrEmpty(OrderId);
    }
}
