/*
 * Checks that GoogleReceipt reads a receipt whose Payload is a JSON string holding a second JSON
 * string, and that an empty order id marks a test purchase.
 */
using System.Collections.Generic;
using System.Text.Json;
using Xunit;

public class ReceiptTests
{
    private static string Receipt(string orderId)
    {
        // Each level is serialized to a string and then embedded as a string value in the next.
        // The order id therefore sits two decodings below the outer receipt.
        string json = JsonSerializer.Serialize(new Dictionary<string, string> { { "orderId", orderId }, { "productId", "coins_1" } });
        string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "sig" } });
        return JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "TransactionID", "t-1" }, { "Payload", payload } });
    }

    [Fact]
    public void GoogleReceiptReadsTheNestedPayloadAndTellsTestPurchases()
    {
        var paid = new GoogleReceipt(Receipt("GPA.1234"));
        // An empty order id is the case IsTestPurchase must report as true.
        var test = new GoogleReceipt(Receipt(""));

        Assert.Equal("t-1", paid.TransactionId);
        Assert.Equal("sig", paid.Signature);
        Assert.Equal("GPA.1234", paid.OrderId);
        Assert.False(paid.IsTestPurchase());
        Assert.True(test.IsTestPurchase());
    }
}
