/*
 * Parses a receipt JSON string and keeps its TransactionID and Payload values as read-only
 * properties, logging each one; the Store value is read and logged but not kept.
 */
using SimpleJSON;
using UnityEngine;

public class AppStoreReceipt
{
    public string Payload { get; private set; }
    public string TransactionId { get; private set; }
    
    public AppStoreReceipt(string receiptString)
    {
        JSONNode jsonRoot = JSONNode.Parse(receiptString);
        
        string store = jsonRoot["Store"];
        Debug.Log("Store: " + store);
        
        TransactionId = jsonRoot["TransactionID"];
        Debug.Log("TransactionID: " + TransactionId);
        
        Payload = jsonRoot["Payload"];
        Debug.Log("Payload: " + Payload);
    }
}
