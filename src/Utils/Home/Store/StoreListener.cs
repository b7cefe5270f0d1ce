/*
 * Declares two callbacks that each pass one ItemS, and implementers must define both.
 */
using Model.Items;

namespace Utils.Home.Store
{
    public interface StoreListener
    {
        void showDetailItem(ItemS itemA);

        void showBuyItem(ItemS itemA);
    }
}
