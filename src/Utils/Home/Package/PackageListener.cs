/*
 * Declares one callback that hands a single ItemS to the implementing class.
 */
using Model.Items;

namespace Utils.Home.Package
{
    public interface PackageListener
    {
        void showDetailProduct(ItemS itemA);
    }
}
