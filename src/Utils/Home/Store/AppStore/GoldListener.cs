/*
 * Declares two callbacks that each pass one AppStoreProduct, and implementers must define both.
 */
using Model;

namespace Utils.Home.Store.AppStore
{
    public interface GoldListener
    {
        void showDetailGold(AppStoreProduct gold);
        void showBuyGold(AppStoreProduct gold);
    }
}
