/*
 * The success callback receives two strings, while the failure and error callbacks each receive
 * one message string.
 */
namespace IAP
{
    public interface IAPListeners
    {
        void purchaseSuccess(string objToJson, string productID);
        void purchaseFalse(string message);
        void onError(string errorMessage);
    }
}
