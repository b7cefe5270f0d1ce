// Stand-in for the app store's in-app purchase: answers unpaid unless a test sets paid.
using System;
using Newtonsoft.Json;

public static class Billing
{
    public static bool paid;
    static int transactions;

    public static void Purchase(string productId, Action<string, string> purchaseSuccess, Action<string> purchaseFalse)
    {
        if (!paid)
        {
            purchaseFalse("Purchase cancelled");
            return;
        }
        string receipt = JsonConvert.SerializeObject(new { productId, transactionId = "T" + ++transactions });
        purchaseSuccess(receipt, productId);
    }
}
